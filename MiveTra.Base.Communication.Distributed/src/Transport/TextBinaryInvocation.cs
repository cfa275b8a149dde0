/*
 * Captures a proxied method call on the client so it can cross the wire: its arguments, the
 * calling proxy's identity and optional client information. It also carries the return value and
 * changed arguments back. Fields that hold reflection objects or Guids are marked NonSerialized
 * and have string twins. TransportData.PrepareForTransport fills those twins before Serializer
 * runs, and FromByteArray rebuilds the live values after deserializing. ToInvocation gives the
 * receiving side an IInvocation over the rebuilt arguments and method.
 * FillReturnValuesInInvocation copies the answer into the caller's original invocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IInvocation = global::Castle.DynamicProxy.IInvocation;
using MiveTra.Base.Communication.Distributed.Proxy;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.CodeDom;
using System.Reflection;

namespace MiveTra.Base.Communication.Distributed.Transport
{
    /// <summary>
    /// Representation of an invocation that is transported between the client and the server.
    /// </summary>
    [Serializable]
    public class TextBinaryInvocation
    {

        /// <summary>
        /// Wraps a proxy registration, rather than a call, in a TransportData so it takes the same
        /// serializer path. PrepareForTransport first turns its interface types into type-name
        /// strings.
        /// </summary>
        public static byte[] ToByteArray(RegisterProxyData proxyData)
        {
            var d = new TransportData { Registration = proxyData};
            d.PrepareForTransport();
            return Serializer.Serialize(d);
        }

        /// <summary>
        /// Throws if the invocation did not come from a ProxyBase-derived proxy, because the
        /// instance id, instance name and registered interface are all read from that proxy.
        /// </summary>
        public TextBinaryInvocation(IInvocation invocation, IDictionary<string, object> information, IEnumerable<Guid> proxyIds)
        {
            if(invocation == null) { throw new ArgumentNullException("invocation"); }

            var p = invocation.Proxy as ProxyBase;
            if(p == null) { throw new InvalidOperationException("Passed invocation is not a proxy class!"); }

            ClientInstanceId = p.InstanceId;
            InstanceName = p.InstanceName;
            InterfaceName = p.RegisteredInterfaceType.FullName;
            this.Arguments = invocation.Arguments;
            this.GenericArguments = invocation.GenericArguments;
            this.Method = invocation.Method;
            // The information is copied into a new dictionary with ordinal keys, so later changes
            // by the caller do not alter what is sent. A null or empty dictionary leaves
            // ClientInformation null.
            if (information!=null && information.Count>0)
            {
                this.ClientInformation = new Dictionary<string, object>(StringComparer.Ordinal);
                foreach (var keyValuePair in information)
                {
                    this.ClientInformation.Add(keyValuePair.Key,keyValuePair.Value);
                }
            }

            if(proxyIds!=null)
            {
                // The ids are copied into an array here, so a lazy sequence is enumerated exactly
                // once, at construction.
                this.ProxyIds = proxyIds.ToArray();
            }
        }

        #region transfered data

        /// <summary>
        /// Arguments are serialized as they are, so every argument object must itself be
        /// serializable by BinaryFormatter.
        /// </summary>
        internal object[] Arguments;

        /// <summary>
        /// Types and MethodInfo are not serialized. Their assembly-qualified names in the matching
        /// Transport fields are sent instead and resolved again on arrival.
        /// </summary>
        [NonSerialized]
        internal Type[] GenericArguments;
        internal string[] GenericArgumentsTransport;

        internal object ReturnValue;

        [NonSerialized]
        internal MethodInfo Method;

        /// <summary>
        /// TransportData.PrepareForTransport fills these from Method. For an event, only MethodName
        /// and MethodIsEvent are set.
        /// </summary>
        internal string MethodName;
        internal bool MethodIsEvent;
        internal string MethodClassName;
        internal string[] MethodParameters;
        internal string[] MethodGenericArguments;

        internal IDictionary<string, object> ClientInformation;

        public Exception ServerException
        {
            get;
            set;
        }


        /// <summary>
        /// The Guid travels as its string form in ClientInstanceIdTransport and is parsed back
        /// after deserializing.
        /// </summary>
        [NonSerialized]
        internal Guid ClientInstanceId;

        internal string ClientInstanceIdTransport;

        [NonSerialized]
        internal IEnumerable<Guid> ProxyIds;

        internal string[] ProxyIdsTransport;

        internal string InstanceName;
        internal string InterfaceName;
        #endregion


        /// <summary>
        /// Creates an Core.Invocation object out of the transport data. Does not call <see cref="TransportData.PrepareFromTransport"/>
        /// </summary>
        public IInvocation ToInvocation()
        {
            // The returned object exposes only the arguments, generic arguments, method and return
            // value carried here.
            var c = (IInvocation)new MyInvocation(Arguments, GenericArguments, Method);
            return c;
        }
        /// <summary>
        /// Fills a castle switchboard invocation with the return values for a given invocation.
        /// </summary>
        public void FillReturnValuesInInvocation(IInvocation originalInvocation)
        {
            if (originalInvocation == null) { throw new ArgumentNullException("originalInvocation"); }

            originalInvocation.ReturnValue = ReturnValue;
            // The return value is always copied. Arguments are copied back only when the counts
            // match, so values changed on the far side reach the caller. A null or
            // different-length array leaves the caller's arguments as they were.
            if (Arguments != null && originalInvocation.Arguments.Length == Arguments.Length)
            {
                for (int i = 0; i < originalInvocation.Arguments.Length; i++)
                {
                    originalInvocation.Arguments[i] = Arguments[i];
                }
            }
        }

        #region Serialize/Deserialize

        /// <summary>
        /// PrepareForTransport must run before serializing; otherwise the string twins of the
        /// NonSerialized fields stay empty and the receiver cannot rebuild the method or ids.
        /// </summary>
        public byte[] ToByteArray()
        {
            TransportData data = new TransportData { Invocation = this };
            data.PrepareForTransport();
            return Serializer.Serialize(data);
        }

        /// <summary>
        /// Returns the whole TransportData, which may carry a Registration instead of an
        /// Invocation. The sender's type names must be loadable on this side for
        /// PrepareFromTransport to resolve them.
        /// </summary>
        public static TransportData FromByteArray(byte[] data)
        {
            TransportData td = Serializer.Deserialize(data);
            td.PrepareFromTransport();
            return td;
        }



        #endregion
        

        /// <summary>
        /// Leaves only the identity strings, method names and ServerException; everything else the
        /// invocation holds is set to null.
        /// </summary>
        internal void ResetUnusedValuesForReturn()
        {
            //remove unused values from invocation
            this.Arguments = null;
            this.GenericArguments = null;
            this.ClientInformation = null;
            this.Method = null;
            this.ProxyIds = null;
            this.ReturnValue = null;
        }

        /// <summary>
        /// A minimal IInvocation for the receiving side. It holds the given arrays directly, so
        /// SetArgumentValue writes into the same Arguments array that the TextBinaryInvocation
        /// holds.
        /// </summary>
        private class MyInvocation : IInvocation
        {
            public MyInvocation(object[] arguments, Type[] genericArguments, MethodInfo method)
            {
                Arguments = arguments;
                GenericArguments = genericArguments;
                Method = method;
            }

            #region IInvocation Members

            public object GetArgumentValue(int index)
            {
                return Arguments[index];
            }

            public MethodInfo GetConcreteMethod()
            {
                throw new NotImplementedException();
            }

            public MethodInfo GetConcreteMethodInvocationTarget()
            {
                throw new NotImplementedException();
            }

            public void Proceed()
            {
                throw new NotImplementedException();
            }

            public void SetArgumentValue(int index, object value)
            {
                Arguments[index] = value;
            }

            public object[] Arguments { get; private set; }

            public Type[] GenericArguments { get; private set; }

            public object InvocationTarget
            {
                get { throw new NotImplementedException(); }
            }

            public MethodInfo Method { get; private set; }

            public MethodInfo MethodInvocationTarget
            {
                get { throw new NotImplementedException(); }
            }

            public object Proxy
            {
                get { throw new NotImplementedException(); }
            }

            public object ReturnValue
            { get; set; }

            public Type TargetType
            {
                get { throw new NotImplementedException(); }
            }

            #endregion
        }
    }

}
