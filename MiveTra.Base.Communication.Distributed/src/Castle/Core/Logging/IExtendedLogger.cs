namespace MiveTra.Base.Communication.Distributed.Castle.Core.Logging
{
    using global::Castle.Core.Logging;
    /// <summary>
    /// Extends the <see cref="ILogger"/> interface.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Some log4net repository logging features.
    /// </para>
    /// </remarks>
    internal interface IExtendedLogger : ILogger
    {
        /// <summary>
        /// Gets the Global context information.
        /// </summary>
        IContextProperties GlobalProperties { get; }

        /// <summary>
        /// Gets the Thread context information.
        /// </summary>
        IContextProperties ThreadProperties { get; }

        /// <summary>
        /// Gets the thread context stacks.
        /// </summary>
        IContextStacks ThreadStacks { get; }
    }
}
