namespace MiveTra.Base.Communication.Distributed.Castle.Core.Logging
{
	using System;

	/// <summary>
	/// The interface for a context stack.  A context stack allows simple text to be
	/// appended to the stack and automatically removed later.  By utilizing the using
	/// syntax, <see cref="IDisposable"/> can be supported to automatically pop off
	/// the last context in the stack upon finishing the using block. The ContextStack
	/// interface helps create support for diagnostic context and nested diagnostic
	/// context in Log4Net
	/// </summary>
	internal interface IContextStack
	{
		/// <summary>
		/// Gets the number of entries in this stack.
		/// </summary>
		int Count{ get; }

		/// <summary>
		/// Clears the stack of all context information.
		/// </summary>
		void Clear();

		/// <summary>
		/// Immediately returns and removes the context information from the top of this stack.
		/// </summary>
		/// <returns>The string at the top of the stack.</returns>
		string Pop();

		/// <summary>
		/// Pushes context information onto this stack for the current thread.
		/// </summary>
		/// <param name="message">The new context information.</param>
		IDisposable Push(string message);

	}
}
