namespace MiveTra.Base.Logging
{
    /// <summary>
    /// Base contract of the context logger; the loggers of LogManager are handed out through it as
    /// <see cref="ILogger"/>.
    /// </summary>
    public interface IBaseLogger : ILogger
    {
    }
}
