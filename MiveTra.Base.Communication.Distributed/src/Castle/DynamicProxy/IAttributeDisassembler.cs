/*
 * Turns an Attribute instance into a Reflection.Emit CustomAttributeBuilder.
 */
namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy
{
	using System;
	using System.Reflection.Emit;

	internal interface IAttributeDisassembler
	{
		CustomAttributeBuilder Disassemble(Attribute attribute);
	}
}
