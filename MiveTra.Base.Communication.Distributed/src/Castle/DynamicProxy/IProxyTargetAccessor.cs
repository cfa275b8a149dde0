/*
 * Public contract exposing a proxy's target object and its interceptor array.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy
{
	public interface IProxyTargetAccessor
	{
		object DynProxyGetTarget();

		IInterceptor[] GetInterceptors();
	}
}
