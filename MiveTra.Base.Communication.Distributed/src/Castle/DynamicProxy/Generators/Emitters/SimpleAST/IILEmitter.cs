namespace MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters.SimpleAST
{
	using global::Castle.DynamicProxy.Generators.Emitters;
	using System.Reflection.Emit;

	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters;
	using MiveTra.Base.Communication.Distributed.Castle.DynamicProxy.Generators.Emitters.SimpleAST;

	/// <summary>
	/// Instances of this class knows how to emit the native
	/// instruction code necessary to materialize an AST
	/// </summary>
	internal interface IILEmitter
	{
		/// <summary>
		/// Writes the IL for this node into gen, for the member being emitted.
		/// </summary>
		void Emit(IMemberEmitter member, ILGenerator gen);
	}
}
