/*
 * Naming scope with a parent, unique names from suggestions, and sub-scopes.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators
{
	internal interface INamingScope
	{
		INamingScope ParentScope { get; }

		string GetUniqueName(string suggestedName);

		INamingScope SafeSubScope();
	}
}
