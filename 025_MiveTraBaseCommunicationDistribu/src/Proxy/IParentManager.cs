namespace MiveTra.Base.Communication.Distributed.Proxy
{
    using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy;

    internal interface IParentManager
    {
        /// <summary>
        /// Passes the intercepted invocation on to the parent for execution.
        /// </summary>
        void CallParent(IInvocation invocation);
    }
}
