namespace log4net.Context {
    /// <summary>
    /// A context that enables you to store custom Properties.
    /// </summary>
    public class Context : ContextSkeleton {

        /// <summary>
        /// Adds no behaviour; it only makes the abstract skeleton usable.
        /// </summary>
        public Context() {
        }
    }
}
