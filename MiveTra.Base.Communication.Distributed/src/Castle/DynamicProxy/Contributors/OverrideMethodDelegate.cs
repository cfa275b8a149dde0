/*
 * Delegate type that takes a name, method attributes and the method to override, and returns a
 * MethodEmitter.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Contributors
{
	using global::Castle.DynamicProxy.Generators.Emitters;
	using System.Reflection;

	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters;

	internal delegate MethodEmitter OverrideMethodDelegate(string name, MethodAttributes attributes, MethodInfo methodToOverride);
}
