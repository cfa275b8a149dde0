/*
 * A WCF ServiceHost for a service type at given base addresses that also carries one
 * caller-supplied value, exposed read-only as Tag.
 */
using System;
using System.ServiceModel;


namespace MiveTra.Base.Services
{
    public class ServiceHostWithTag<T> : ServiceHost
    {
        public ServiceHostWithTag(T tagInstance, Type serviceType, params Uri[] baseAddresses) : base(serviceType, baseAddresses)
        {
            Tag = tagInstance;
        }


        public T Tag { get; private set; }
    }
}
