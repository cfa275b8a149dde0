/*
 * Two-step contract for proxy generation: CollectElementsToProxy fills a MetaType model with the
 * help of a generation hook, and Generate writes into a ClassEmitter using ProxyGenerationOptions.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Contributors
{
	using global::Castle.DynamicProxy;
	using global::Castle.DynamicProxy.Generators;
	using global::Castle.DynamicProxy.Generators.Emitters;
	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators;
	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters;

	internal interface ITypeContributor
	{
		void CollectElementsToProxy(IProxyGenerationHook hook, MetaType model);

		void Generate(ClassEmitter @class, ProxyGenerationOptions options);
	}
}
