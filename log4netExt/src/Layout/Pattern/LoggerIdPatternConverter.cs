using log4net.Layout.Pattern;
using System;
using log4net.Core;
using System.IO;

namespace log4net.Layout.Pattern {
  /// <summary>
  /// Write the event Logger's hash identifier to the output. 
  /// </summary>
  internal sealed class LoggerIDPatternConverter : PatternLayoutConverter {
    // we are using a guid so that we can be sure, that there is no colision in the output
    static readonly string _loggerIDPropertyName = Guid.NewGuid().ToString();

    /// <summary>
    /// Writes the property stored under the per-process random key. If the event lacks that
    /// property, the hash code of the logger name is written instead.
    /// </summary>
    protected override void Convert(TextWriter writer, LoggingEvent loggingEvent) {
      object loggerID = loggingEvent.LookupProperty(_loggerIDPropertyName);
      if (loggerID == null) {
        loggerID = loggingEvent.LoggerName?.GetHashCode();
      }
      writer.Write(loggerID);
    }
  }
}
