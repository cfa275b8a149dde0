/*
 * An envelope that carries either one invocation or one proxy registration through Serializer. It
 * converts between the live reflection values they hold and strings that can be serialized.
 * PrepareForTransport runs on the sender just before serializing. PrepareFromTransport runs on the
 * receiver just after: it turns assembly-qualified names back into types through the cached
 * TypeHelper lookup, and Guid strings back into Guids. A method is found again from its declaring
 * type, name and parameter types; generic methods need a search that matches their open parameter
 * types against the sent types. When Invocation is set, Registration is not converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MiveTra.Base.Communication.Distributed.Transport
{
    [Serializable]
    public class TransportData
    {
        internal TextBinaryInvocation Invocation;
        internal RegisterProxyData Registration;

        internal void PrepareForTransport()
        {
            if (Invocation != null)
            {
                // Generic arguments of the proxied call are sent as assembly-qualified names,
                // which the receiver resolves with TypeHelper.GetType.
                if (Invocation.GenericArguments != null)
                    Invocation.GenericArgumentsTransport = Invocation.GenericArguments.Select((i) => i.AssemblyQualifiedName).ToArray();

                MethodInfo methodInfo = Invocation.Method;
                if (methodInfo != null)
                {
                    Invocation.MethodName = methodInfo.Name;

                    // A MethodInfo that reports itself as an event member sends only its name. The
                    // receiver builds a MyMethodInfoForEvent from that name instead of looking the
                    // method up.
                    if (methodInfo.MemberType == MemberTypes.Event)
                    {
                        Invocation.MethodIsEvent = true;
                    }
                    else
                    {
                        Invocation.MethodClassName = methodInfo.DeclaringType.AssemblyQualifiedName;
                        Invocation.MethodParameters =
                            methodInfo.GetParameters().Select((i) => i.ParameterType).Select((i) => i.AssemblyQualifiedName).ToArray();

                        // For a generic method, the type arguments are sent separately so the
                        // receiver can pick the generic definition and close it again.
                        if (methodInfo.IsGenericMethod)
                            Invocation.MethodGenericArguments = methodInfo.GetGenericArguments().Select((i) => i.AssemblyQualifiedName).ToArray();
                    }
                }

                // ClientInstanceIdTransport is set on every invocation, which is why the receiving
                // side parses it without a null check.
                Invocation.ClientInstanceIdTransport = Invocation.ClientInstanceId.ToString();
                if (Invocation.ProxyIds != null)
                    Invocation.ProxyIdsTransport = Invocation.ProxyIds.Select((i) => i.ToString()).ToArray();
            }
            else if ((Registration != null) && (Registration.ProxyInformation != null))
            {
                // Registration entries carry a server interface type and an optional callback
                // interface type; only their names are sent.
                foreach (RegisterProxyDataEntry item in Registration.ProxyInformation)
                {
                    item.ServerInterfaceTransport = item.ServerInterface.AssemblyQualifiedName;
                    if (item.CallbackInterface != null)
                        item.CallbackInterfaceTransport = item.CallbackInterface.AssemblyQualifiedName;
                }
            }
        }

        internal void PrepareFromTransport()
        {
            if (Invocation != null)
            {
                if (Invocation.GenericArgumentsTransport != null)
                    Invocation.GenericArguments = Invocation.GenericArgumentsTransport.Select(TypeHelper.GetType).ToArray();

                // An invocation without a method name keeps Method null on arrival.
                if (Invocation.MethodName != null)
                {
                    if (Invocation.MethodName != null)
                    {
                        if (Invocation.MethodIsEvent)
                        {
                            Invocation.Method = new SipcServer.EventCallbackInfo.MyEventInvocation.MyMethodInfoForEvent(Invocation.MethodName);
                        }
                        else
                        {
                            if (Invocation.MethodGenericArguments != null)
                            {
                                Invocation.Method = GetGenericMethod();
                            }
                            else
                            {
                                // This is a lookup by declaring type, name and exact parameter
                                // types. A class name that cannot be resolved makes it throw. A
                                // class with no matching public method leaves Method null.
                                Invocation.Method =
                                    TypeHelper.GetType(Invocation.MethodClassName).GetMethod(Invocation.MethodName, 
                                        Invocation.MethodParameters.Select(TypeHelper.GetType).ToArray());
                            }
                        }
                    }
                }

                // This throws FormatException if the string is not a valid Guid.
                Invocation.ClientInstanceId = new Guid(Invocation.ClientInstanceIdTransport);
                if (Invocation.ProxyIdsTransport != null)
                    Invocation.ProxyIds = Invocation.ProxyIdsTransport.Select((i) => new Guid(i)).ToArray();
            }
            else if ((Registration != null) && (Registration.ProxyInformation != null))
            {
                foreach (RegisterProxyDataEntry item in Registration.ProxyInformation)
                {
                    item.ServerInterface = TypeHelper.GetType(item.ServerInterfaceTransport);
                    if (item.CallbackInterfaceTransport != null)
                        item.CallbackInterface = TypeHelper.GetType(item.CallbackInterfaceTransport);
                }
            }
        }

        /// <summary>
        /// Searches the declaring type's public methods for generic definitions that have the sent
        /// name, the same number of type parameters and parameters, and parameter types that fit
        /// the sent ones. Single() throws unless exactly one candidate remains. That candidate is
        /// then closed with the sent type arguments.
        /// </summary>
        private MethodInfo GetGenericMethod()
        {
            Type[] methodParameteTypes = Invocation.MethodParameters.Select(TypeHelper.GetType).ToArray();
            MethodInfo[] methods = TypeHelper.GetType(Invocation.MethodClassName).GetMethods()
                .Where((m) => m.IsGenericMethodDefinition && m.Name.Equals(Invocation.MethodName, StringComparison.Ordinal))
                .Where((m) =>
                           {
                               ParameterInfo[] parameters = m.GetParameters();
                               return Invocation.MethodGenericArguments.Length == m.GetGenericArguments().Length
                                      && parameters.Length == methodParameteTypes.Length
                                      && SameGenericParameters(parameters, methodParameteTypes);
                           }).ToArray();

            MethodInfo methodInfo = methods
                .Single()
                .MakeGenericMethod(Invocation.MethodGenericArguments.Select(TypeHelper.GetType).ToArray());
            return methodInfo;
        }

        /// <summary>
        /// Checks that each parameter of a generic definition fits the sent type at the same
        /// position, binding each generic parameter to one type consistently across all parameters.
        /// Example: for M&lt;T&gt;(T a, T b) with sent types int and string, T is bound to int at
        /// the first parameter, so the second comparison fails.
        /// </summary>
        private static bool SameGenericParameters(ParameterInfo[] parameters, Type[] types)
        {
            // maps a Generic Parameter type to the actual type
            Dictionary<Type, Type> genericTypeMap = new Dictionary<Type, Type>();

            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType.IsGenericParameter)
                {
                    Type genericParameterType = parameters[i].ParameterType;

                    if (genericTypeMap.ContainsKey(genericParameterType))
                    {
                        if (genericTypeMap[genericParameterType] != types[i])
                            return false;
                    }
                    else
                    {
                        genericTypeMap[genericParameterType] = types[i];
                    }
                }
                else if (!MatchGenericType(parameters[i].ParameterType, types[i], genericTypeMap))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A recursive structural match. A bare generic parameter either binds in the map or must
        /// equal its earlier binding. A type with no open parameters, or a null sent type, must be
        /// equal. Arrays and by-ref types compare shape and recurse into their element types.
        /// Constructed generics need the same definition and recurse over their type arguments.
        /// Example: List&lt;T&gt; against List&lt;int&gt; binds T to int.
        /// </summary>
        private static bool MatchGenericType(Type parameterType, Type type, Dictionary<Type, Type> genericTypeMap)
        {
            if (parameterType.IsGenericParameter)
            {
                Type mapped;
                if (genericTypeMap.TryGetValue(parameterType, out mapped))
                    return mapped == type;
                genericTypeMap[parameterType] = type;
                return true;
            }

            if (!parameterType.ContainsGenericParameters || type == null)
                return parameterType == type;

            // The rank is compared too, so T[] does not match int[,].
            if (parameterType.IsArray || parameterType.IsByRef)
                return parameterType.IsArray == type.IsArray && parameterType.IsByRef == type.IsByRef
                       && (!parameterType.IsArray || parameterType.GetArrayRank() == type.GetArrayRank())
                       && MatchGenericType(parameterType.GetElementType(), type.GetElementType(), genericTypeMap);

            if (!parameterType.IsGenericType || !type.IsGenericType
                || parameterType.GetGenericTypeDefinition() != type.GetGenericTypeDefinition())
                return false;

            Type[] parameterArguments = parameterType.GetGenericArguments();
            Type[] typeArguments = type.GetGenericArguments();
            if (parameterArguments.Length != typeArguments.Length)
                return false;

            for (int i = 0; i < parameterArguments.Length; i++)
            {
                if (!MatchGenericType(parameterArguments[i], typeArguments[i], genericTypeMap))
                    return false;
            }

            return true;
        }
    }

    internal static class TypeHelper
    {
        /// <summary>
        /// Maps assembly-qualified names to types. A name that fails to resolve is cached as null
        /// as well, so Type.GetType is not called for it again.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Type> _Types = new System.Collections.Concurrent.ConcurrentDictionary<string, Type>(StringComparer.Ordinal);

        internal static Type GetType(string name)
        {
            // Reason of implementation: Type.GetType() is thread-safe, but performance is bad.

            return _Types.GetOrAdd(name, Type.GetType);
        }
    }
}
