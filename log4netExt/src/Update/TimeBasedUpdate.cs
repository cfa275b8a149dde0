/*
 * An update request that selects main-table rows logged inside a time window. The window opens at
 * the triggering event's timestamp and closes at a given end time. GetADOCommandBaseCond appends
 * the SELECT with both bounds as command parameters, using the column of the appender's first
 * RawTimeStampLayout parameter.
 */
using log4net.Layout;
using log4net.Appender;
using System;
using System.Data;
using log4net.Core;
using log4net.Appender.CorrelationAppender;
using log4net.Filter;
using log4net.Config;
namespace log4net.Update
{
     public class TimeBasedUpdate : UpdateSkeleton
    {
      #region implementation IUpdate

        private String m_AdoUpdateCommand; //ADO  
        private DateTime m_startDateTime;
        private DateTime m_endDateTime;

        public TimeBasedUpdate( DateTime endTime, LoggingEvent loggingEvent, IAppenderUpdatable app, ICorrelation correlation)
            : base( loggingEvent, correlation)
        {
            // Start is the triggering event's own time, and the strict > below excludes that
            // moment from the window.
            m_startDateTime = loggingEvent.TimeStamp;
            m_endDateTime = endTime;
        }

        public override string GetAdoNetUpdateCommand(string mainLoggingTab, string openSchemaContextTab)
        {
            // Placeholders become bracketed identifiers, e.g. a main table named Log turns
            // @mainLoggingTab into [Log].
            m_AdoUpdateCommand = m_AdoUpdateCommand.Replace(@"@mainLoggingTab", @"[" + mainLoggingTab + @"]");
            m_AdoUpdateCommand = m_AdoUpdateCommand.Replace(@"@openSchemaContextTab", @"[" + openSchemaContextTab + @"]");
            return m_AdoUpdateCommand;
        }

        public override bool GetADOCommandBaseCond(IDbCommand TimeBasedCommand, AdoNetOSAppender app)
        {
            foreach (AdoNetOSAppenderParameter lp in app.Parameters)
            {
                //If parameter layout is based on RawTimestampLayout
                RawTimeStampLayout ntsl = (lp.Layout as RawTimeStampLayout);
                // The first parameter with a RawTimeStampLayout decides the column and the DbType;
                // later parameters are not inspected because of the return below.
                if (TimeBasedCommand != null && ntsl != null)
                {
                    IDbDataParameter startDTParam = TimeBasedCommand.CreateParameter();
                    startDTParam.DbType = lp.DbType;
                    startDTParam.SourceColumn = lp.SourceColumn;
                    startDTParam.ParameterName = "@startDateTime";
                    startDTParam.Value = this.m_startDateTime;

                    IDbDataParameter endDTParam = TimeBasedCommand.CreateParameter();
                    endDTParam.DbType = lp.DbType;
                    endDTParam.SourceColumn = lp.SourceColumn;
                    endDTParam.ParameterName = "@endDateTime";
                    endDTParam.Value = this.m_endDateTime;

                    // The window is half-open: with start 10:00:00 and end 10:05:00, a row at
                    // 10:00:00 is excluded and one at 10:05:00 is included.
                    string AdoCommand = "SELECT [ID] FROM " + app.OSTab_Main + " WHERE (" + startDTParam.SourceColumn + @" > " + "@startDateTime AND " + endDTParam.SourceColumn + @" <= " + "@endDateTime )";
                    // Appends rather than replaces, so any text already in the command stays in
                    // front.
                    TimeBasedCommand.CommandText += AdoCommand;
                    TimeBasedCommand.Parameters.Add(startDTParam);
                    TimeBasedCommand.Parameters.Add(endDTParam);

                    return true;
                }
            }
             
            // Reached when the command is null or no parameter uses RawTimeStampLayout; nothing is
            // added to the command then.
            return false; 
        }
        public DateTime startDateTime
        {
            get { return m_startDateTime; }
        }

        public DateTime endDateTime
        {
            get { return m_endDateTime; }
        }
        #endregion
     }
}
