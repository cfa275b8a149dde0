/*
 * Given a type, a method and candidate interceptors, returns the interceptor array to use.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy
{
	using System;
	using System.Reflection;

	internal interface IInterceptorSelector
	{
		IInterceptor[] SelectInterceptors(Type type, MethodInfo method, IInterceptor[] interceptors);
	}
}
