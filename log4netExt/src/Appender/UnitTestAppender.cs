using log4net.Core;
using log4net.Util;
using System.Linq;

namespace log4net.Appender {
  /// <summary>
  /// Console appender that stays silent unless the process runs under a unit test, so test output
  /// never reaches a production console.
  /// </summary>
  internal class UnitTestAppender : ConsoleAppender {

    /// <summary>
    /// Events are dropped silently when not under test. The same check guards both the batch and
    /// the single-event path.
    /// </summary>
    protected override void Append(LoggingEvent[] loggingEvents) {
      // we write the success events only, when run under unit test
      if (HelperFunctions.RunsUnderUnitTest) {
        base.Append(loggingEvents);
      }
    }

    protected override void Append(LoggingEvent loggingEvent) {
      // we write the sucess events only, when run under unit test
      if (HelperFunctions.RunsUnderUnitTest) {
        base.Append(loggingEvent);
      }
    }
  }
}
