/*
 * Single-method contract, CallParent, taking a Castle DynamicProxy IInvocation.
 */
namespace MiveTra.Base.Communication.Distributed.Proxy
{
    using IInvocation = global::Castle.DynamicProxy.IInvocation;

    internal interface IParentManager
    {
        void CallParent(IInvocation invocation);
    }
}
