/*
 * Generic contract that produces a T from a ClassEmitter, ProxyGenerationOptions and an
 * INamingScope in one Generate call.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators
{
	using global::Castle.DynamicProxy;
	using global::Castle.DynamicProxy.Generators.Emitters;
	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters;

	internal interface IGenerator<T>
	{
		T Generate(ClassEmitter @class, ProxyGenerationOptions options, INamingScope namingScope);
	}
}
