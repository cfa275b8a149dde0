using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Distributed.Transport.Wcf
{
    /// <summary>
    /// Log categories of the WCF transport: None for the normal fan-out (trace only), Warning when no
    /// client was reached.
    /// </summary>
    internal static class Categories
    {
        public const Category None = Category.Debug;

        public const Category Warning = Category.Warn;
    }
}
