/*
 * Delegate type for a callback that takes the class emitter being built and a method, and returns
 * an Expression for that method's target.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Contributors
{
	using global::Castle.DynamicProxy.Generators.Emitters;
	using global::Castle.DynamicProxy.Generators.Emitters.SimpleAST;
	using System.Reflection;

	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters;
	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters.SimpleAST;

	internal delegate Expression GetTargetExpressionDelegate(ClassEmitter @class, MethodInfo method);
}
