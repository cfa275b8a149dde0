namespace log4net.Util
{
    using System;
    using System.Linq;
    using log4net.Appender;
    using log4net.Core;
    /// <summary>
    ///  This object supports self reading and appender objects by add a method ReadEvents to this class. 
    /// </summary>
    public class ReadableAppenderAttachedImpl : AppenderAttachedImpl
    {

        /// <summary>
        /// This Method reads events from the first XmlReadableAppender in the Appender collection.
        /// </summary>
        /// <returns>Returns LoggingEvent array of events. If nothing could be read <see langword="null"/> is returned</returns>
        public LoggingEvent[] ReadEvents()
        {
            // Only the first attached XmlReadableAppender is read; any further ones are ignored.
            XmlReadableAppender appender = this.Appenders.OfType<XmlReadableAppender>().FirstOrDefault();
            if (appender != null)
            {
                // A missing file yields null. Read errors are written to the console and also give
                // null, so callers cannot tell a missing file from a failed read.
                if (System.IO.File.Exists(appender.File))
                {
                    try
                    {
                        return appender.ReadEvents();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            return null;
        }
    }
}
