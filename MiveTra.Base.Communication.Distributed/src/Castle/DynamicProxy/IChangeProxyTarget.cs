/*
 * Two methods, each taking a new target object: invocation or proxy.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy
{
	internal interface IChangeProxyTarget
	{
		void ChangeInvocationTarget(object target);

		void ChangeProxyTarget(object target);
	}
}
