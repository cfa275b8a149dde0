namespace MiveTra.Base.Communication.Distributed.Castle.Core.Logging
{
	using global::Castle.Core.Logging;
	using System;

	/// <summary>
	/// Factory interface for creating <see cref="ILogger"/>.
	/// </summary>
	internal interface ILoggerFactory
	{
		/// <summary>
		/// Gets an instance of <see cref="ILogger"/> by type. 
		/// </summary>
		/// <returns>A configured logger instance ready to use.</returns>
		ILogger Create(Type type);

		/// <summary>
		/// Gets an instance of <see cref="ILogger"/> by name. 
		/// </summary>
		/// <returns>A configured logger instance ready to use.</returns>
		ILogger Create(string name);

		/// <summary>
		/// Get a logger and override the <see cref="LoggerLevel"/> from config
		/// </summary>
		/// <remarks>
		/// It's up to the logger implementation to respect the level passed to this method.
		/// They are allowed to ignore it and use a runtime or config driven level instead.
		/// </remarks>
		/// <returns>A configured logger instance ready to use.</returns>
		ILogger Create(Type type, LoggerLevel level);

		/// <summary>
		/// Get a logger and override the <see cref="LoggerLevel"/> from config
		/// </summary>
		/// <remarks>
		/// It's up to the logger implementation to respect the level passed to this method.
		/// They are allowed to ignore it and use a runtime or config driven level instead.
		/// </remarks>
		/// <returns>A configured logger instance ready to use.</returns>
		ILogger Create(string name, LoggerLevel level);
	}
}
