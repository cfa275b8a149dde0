namespace MiveTra.Base.Interfaces
{
	/// <summary>
	/// Provides an abstraction to a general way the user is notified.
	/// </summary>
	public interface IMessageReporter
	{
		/// <summary>
		/// Show the given error message as fatal.
		/// </summary>
		/// <param name="messageText">The fatal error message.</param>
		void ShowFatalError(string messageText);
	}
}
