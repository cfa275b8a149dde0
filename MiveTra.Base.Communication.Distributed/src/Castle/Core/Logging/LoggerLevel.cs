namespace MiveTra.Base.Communication.Distributed.Castle.Core.Logging
{
	/// <summary>
	/// Represents the available levels of a <see cref="ILogger"/>.
	/// </summary>
	internal enum LoggerLevel
	{
		/// <summary>
		/// Disable logging.
		/// </summary>
		Off,
		/// <summary>
		/// Fatal exception which exits application.
		/// </summary>
		Fatal,
		/// <summary>
		/// General exception which does not exit the application.
		/// </summary>
		Error,
		/// <summary>
		/// Report warning to the log.
		/// </summary>
		Warn,
		/// <summary>
		/// Report information to the log.
		/// </summary>
		Info,
		/// <summary>
		/// Debug mode. Report everything.
		/// </summary>
		Debug
	}
}
