using log4net.Core;
using log4net.Util;
using log4net.Repository;

namespace log4net.Repository.Hierarchy
{
    /// <summary>
    /// Root logger whose effective level is always its own level, never one inherited from a
    /// parent.
    /// </summary>
    public class ExtendedRootLogger : ExtendedLogger
    {
        /// <param name="level"></param>
        public ExtendedRootLogger(Level level)
            : base("root")
        {
            this.Level = level;
        }

        public override Level EffectiveLevel
        {
            get { return this.Level; }
        }

        /// <summary>
        /// Gets or sets the Level for the Root Logger.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The Level to be assigned to the Root Logger.
        /// </para>
        /// </remarks>
        public override Level Level
        {
            get { return base.Level; }
            set
            {
                // A null level is rejected with an error log and the previous level stays, so
                // EffectiveLevel never becomes null.
                if (value == null)
                {
                    LogLog.Error("RootLogger: You have tried to set a null level to root.", new LogException());
                }
                else
                    base.Level = value;
            }
        }
    }
}
