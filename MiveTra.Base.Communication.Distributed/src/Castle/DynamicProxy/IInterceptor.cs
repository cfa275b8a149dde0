/*
 * Public contract whose single Intercept method receives a Castle IInvocation.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy
{
	using global::Castle.DynamicProxy;
	public interface IInterceptor
	{
		void Intercept(IInvocation invocation);
	}
}
