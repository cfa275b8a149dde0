namespace MiveTra.Base.Communication.Distributed.Castle.Core.Logging
{
    using System;

    /// <summary>
    /// A simple Object store repository.
    /// </summary>
    internal interface IContextProperties
    {
        /// <summary>
        /// Gets or sets a property.
        /// </summary>
        /// <param name="key">The Object Key.</param>
        /// <returns>The Property value.</returns>
        object this[String key] { get; set; }
    }
}
