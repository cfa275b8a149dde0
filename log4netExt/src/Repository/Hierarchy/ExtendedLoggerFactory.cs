using log4net.Core;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace log4net.Repository.Hierarchy
{
    /// <summary>
    /// The Fentavan specific ExtendedLoggerFactory must be implemented and used notwithstanding of
    /// the possibioity to use the standard LoggerFactory. This is nessessary because the ExtendedLogger
    /// is a sealed class and cannot be instantiated if <see cref="ILoggerFactory"/> does not provide
    /// that kind of logger.
    /// </summary>
    internal class ExtendedLoggerFactory : ILoggerFactory
    {
        #region Public Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        internal ExtendedLoggerFactory()
        {
        }

        #endregion Public Constructors

        #region Private Types

        /// <summary>
        /// Sealed internal class used to create logger instances
        /// </summary>
        /// <remarks>
        /// This class is needed to enable creating loggers of the correct 
        /// type, because <see cref="log4net.Repository.ExtendedLogger"/> is abstract.
        /// </remarks>
        internal sealed class ExtendedLoggerImpl : log4net.Repository.ExtendedLogger
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="name">the name of the logger to create</param>
            internal ExtendedLoggerImpl(string name) : base(name)
            {
            }
        }
        #endregion Private Types
        #region Public Instance Methods

        /// <summary>
        /// Creates a <see cref="Logger"/> for the name specified.
        /// </summary>
        /// <param name="name">the name of the <see cref="Logger"/></param>
        /// <returns>The <see cref="Logger"/> with the name specified</returns>
        /// <remarks>
        /// If the name is <see langword="null"/> a root logger is created.
        /// </remarks>
        public Logger CreateLogger(string name)
        {
            // A null name means the root logger. This overload starts it at Level.Debug; the
            // repository overload below uses the repository's level map instead.
            if (name == null)
            {
                return new ExtendedRootLogger(Level.Debug);
            }
            else
            {
                // Every named logger is an ExtendedLoggerImpl, so loggers from this factory can be
                // cast to ExtendedLogger for listener management.
                return new ExtendedLoggerImpl(name);
            }
        }

        /// <summary>
        /// Creates a <see cref="Logger"/> for the name specified in the repository specified.
        /// </summary>
        /// <param name="repository">the repository the creat the logger in</param>
        /// <param name="name">the name of the <see cref="Logger"/></param>
        /// <returns>The <see cref="Logger"/> with the name specified</returns>
        /// <remarks>
        /// If the name is <see langword="null"/> a root logger is created.
        /// </remarks>
        public Logger CreateLogger(ILoggerRepository repository, string name)
        {
            if (name == null)
            {
                // LookupWithDefault returns the level the repository maps to Debug's name, falling
                // back to Level.Debug, so a remapped Debug level is honoured for the root.
                return new ExtendedRootLogger(repository.LevelMap.LookupWithDefault(Level.Debug));
            }
            else
            {
                // The repository argument is not used for named loggers.
                return new ExtendedLoggerImpl(name);
            }
        }

        #endregion Public Instance Methods
    }
}
