namespace MiveTra.Base.Communication.Distributed.Castle.Core.Logging
{
    using System;

    /// <summary>
    /// Store multiple <see cref="IContextStack"/> implementations.
    /// </summary>
    internal interface IContextStacks
    {
        /// <summary>
        /// Get a IContextStack.
        /// </summary>
        /// <param name="key">The Stack Key.</param>
        /// <returns>The Stack</returns>
        IContextStack this[String key] { get; }
    }
}
