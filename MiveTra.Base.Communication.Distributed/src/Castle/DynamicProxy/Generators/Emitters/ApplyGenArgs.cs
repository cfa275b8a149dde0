/*
 * Delegate type mapping generic argument names to GenericTypeParameterBuilder objects.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters
{
	using System.Reflection.Emit;

	internal delegate GenericTypeParameterBuilder[] ApplyGenArgs(string[] argumentNames);
}
