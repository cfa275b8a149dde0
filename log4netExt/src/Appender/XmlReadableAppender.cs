/*
 * Writes events to size-rolled XML files and can read them back: ReadEvents closes the file,
 * parses every backup and then the live file into LoggingEvent objects, deletes those files and
 * reopens an empty file for further logging. Both Append overloads and ReadEvents lock this
 * instance, so no event is written while the files are being read and deleted.
 */
using log4net.Core;
using log4net.Layout;
using log4net.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace log4net.Appender {
  public class XmlReadableAppender : FentavanRollingFileAppender
    {
        public override void ActivateOptions()
        {
            // These three settings replace any configured values, because ReadXml parses files
            // only when Layout is a LinqToXmlLayout.
            LockingModel = new FileAppender.ExclusiveLock();
            RollingStyle = RollingMode.Size;
            Layout = new LinqToXmlLayout();

            // The layout is activated before base.ActivateOptions, so it is configured before the
            // base appender starts using it.
            if(Layout as IOptionHandler != null)
            {
                ((IOptionHandler)(Layout as IOptionHandler)).ActivateOptions();
            }

            base.ActivateOptions();
        }

        public LoggingEvent[] ReadEvents() {
      List<string> fileNames = new List<string>();
      lock (this) {
        try {
          // we should not propagate the error in this case
          CloseFile();
          var events = new List<LoggingEvent>();

          // Backups are read from the highest number down to 0, then the live file. With
          // MaxSizeRollBackups 2 and File log.xml, the order is log.xml.2, log.xml.1, log.xml.0,
          // log.xml, and events keep that order in the result.
          for (int backUps = MaxSizeRollBackups; backUps >= 0; backUps--) {
            if (System.IO.File.Exists(File + "." + backUps)) {
              var fileName = File + "." + backUps;
              events.AddRange(ReadXml(fileName));
              fileNames.Add(fileName);
            }
          }
          var fileName1 = File;
          events.AddRange(ReadXml(fileName1));
          fileNames.Add(fileName1);
          // Files are deleted only after all of them have been parsed, so an exception while
          // parsing leaves every file on disk.
          foreach (var file in fileNames) {
            System.IO.File.Delete(file);
          }
          SafeOpenFile(File, true);
          return events.ToArray();
        } catch (Exception ex) {
          LogLog.Error("XmlReadableAppender [" + Name + "] could not ReadEvents", ex);
          // Reopens the file so logging continues after a failed read.
          SafeOpenFile(File, true);
        }
      }
      // Null is returned only when the read failed.
      return null;
    }

    private List<LoggingEvent> ReadXml(string fileName) {
      lock (this) {
        var layout = Layout as LinqToXmlLayout;
        if (layout != null) {
          if (System.IO.File.Exists(fileName)) {
            var doc = layout.ReadFile(fileName, Encoding);
            return layout.ParseDocument(doc);
          }
        }
        return null;
      }
    }

    protected override void Append(LoggingEvent loggingEvent) {
      lock (this) {
        base.Append(loggingEvent);
      }
    }

    protected override void Append(LoggingEvent[] loggingEvents) {
      lock (this) {
        base.Append(loggingEvents);
      }
    }
  }
}
