using System;
using MiveTra.Base.Communication.Distributed.Proxy;

namespace MiveTra.Base.Communication.Distributed
{
    /// <summary>
    /// Creates the SIPC proxies (Castle class proxies of a <see cref="ProxyBase"/> type that also implement
    /// the registered interface) and passes every interface call, event accessors included, to the parent
    /// manager; other members run their own code.
    /// </summary>
    internal class MyInterceptor : global::Castle.DynamicProxy.IInterceptor
    {
        private static readonly global::Castle.DynamicProxy.ProxyGenerator _Generator = new global::Castle.DynamicProxy.ProxyGenerator();

        private readonly IParentManager _Parent;

        private MyInterceptor(IParentManager parent)
        {
            _Parent = parent;
        }

        public static T CreateProxy<T>(IParentManager parent, Type iface, string instanceName, Guid id) where T : ProxyBase
        {
            if (parent == null) { throw new ArgumentNullException("parent"); }
            if (iface == null) { throw new ArgumentNullException("iface"); }

            var proxy = (T)_Generator.CreateClassProxy(typeof(T), new[] { iface }, global::Castle.DynamicProxy.ProxyGenerationOptions.Default, new MyInterceptor(parent));
            proxy.RegisteredInterfaceType = iface;
            proxy.InstanceName = instanceName;
            proxy.InstanceId = id;
            return proxy;
        }

        public void Intercept(global::Castle.DynamicProxy.IInvocation invocation)
        {
            if (invocation.Method.DeclaringType != null && invocation.Method.DeclaringType.IsInterface)
            {
                _Parent.CallParent(invocation);
            }
            else
            {
                invocation.Proceed();
            }
        }
    }
}
