/*
 * Describes one ADO.NET command parameter for the AdoNetOSAppender and fills in its value for each
 * logging event. Prepare adds a matching IDbDataParameter to a command and copies only the
 * settings that were configured. FormatValue and SetLoggerIDValue later look that parameter up by
 * ParameterName and write its value, so Prepare must run on the same command first. Values come
 * from the parameter's IRawLayout; a null result, or a DateTime parameter whose text equals
 * SystemInfo.NullText, is stored as DBNull.Value.
 */
using log4net.Core;
using log4net.Util;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using System.Data;
namespace log4net.Appender
{
    public class AdoNetOSAppenderParameter
    {
        #region private fields

        private string m_parameterName;
        private string m_sourceColumn;
        private DbType m_dbType;
        private Byte m_precision;
        private Byte m_scale;
        private int m_size;
        private IRawLayout m_layout;
        private string m_internalLayoutConvPattern;
        /// <summary>
        /// Stays true until the DbType setter runs, so Prepare keeps the provider's default DbType
        /// unless one was set explicitly, even when it was set to the enum's default value.
        /// </summary>
        private bool m_inferType = true;

        #endregion

        #region constructor
        public AdoNetOSAppenderParameter()
        {
            // Zero means "not configured": Prepare copies Precision, Scale and Size only when they
            // are non-zero.
            m_precision = 0;
            m_scale = 0;
            m_size = 0;
        }

        /// <summary>
        /// Returns or sets parameter Name
        /// </summary>
        public string ParameterName { get { return m_parameterName; } set { m_parameterName = value; } }
        /// <summary>
        /// Returns or sets parameter SourceColumn
        /// </summary>
        public string SourceColumn { get { return m_sourceColumn; } set { m_sourceColumn = value; } }
        /// <summary>
        /// Returns or sets paramter DbType
        /// </summary>
        public DbType DbType
        {
            get { return m_dbType; }
            set
            {
                // Clearing the flag is what makes Prepare copy this type; assigning the field
                // directly would not.
                m_dbType = value; m_inferType = false;
            }
        }
        /// <summary>
        /// Returns or sets parameter Precision
        /// </summary>
        public Byte Precision { get { return m_precision; } set { m_precision = value; } }
        /// <summary>
        /// Returns or sets parameter Scale
        /// </summary>
        public Byte Scale { get { return m_scale; } set { m_scale = value; } }
        /// <summary>
        /// Returns or sets parameter Size
        /// </summary>
        public int Size { get { return m_size; } set { m_size = value; } }
        /// <summary>
        /// Returns or sets parameter Layout
        /// </summary>
        public IRawLayout Layout { get { return m_layout; } set { m_layout = value; } }
        public string InternalLayoutConvPattern { get { return m_internalLayoutConvPattern; } set { m_internalLayoutConvPattern = value; } }
        #endregion

        #region methods

        /// <summary>
        /// Add new Command to already existing SQLCommand
        /// </summary>
        /// <param name="command"></param>
        public virtual void Prepare(IDbCommand command)
        {
            // Create the parameter
            IDbDataParameter param = command.CreateParameter();
            // Set the parameter properties
            param.ParameterName = m_parameterName;

            // A null source column leaves the provider's default in place.
            if (m_sourceColumn != null)
            {
                param.SourceColumn = m_sourceColumn;
            }

            if (!m_inferType)
            {
                param.DbType = m_dbType;
            }

            if (m_precision != 0)
            {
                param.Precision = m_precision;
            }


            if (m_scale != 0)
            {
                param.Scale = m_scale;
            }

            if (m_size != 0)
            {
                param.Size = m_size;
            }

            // Add the parameter to the collection of params
            command.Parameters.Add(param);
        }

        public virtual void FormatValue(IDbCommand command, LoggingEvent loggingEvent)
        {
            if (command == null)
            {
                LogLog.Error("log4net: AdoNetOSAppender.FormatValue: IDbcommand is null");
            }

            // The cast result is the parameter that Prepare added under this name.
            IDbDataParameter param = (IDbDataParameter)command.Parameters[m_parameterName];

            // Layout must be set before the first event arrives; its raw result is stored as is,
            // except for the two DBNull cases below.
            object formattedValue = this.Layout.Format(loggingEvent);
            if (formattedValue == null)
            {
                formattedValue = DBNull.Value;
            }
            // Convert null text of a DateTime parameter to DBNull.Value
            else if (param.DbType.Equals(DbType.DateTime))
            {
                if (formattedValue.Equals(log4net.Util.SystemInfo.NullText))
                {
                    formattedValue = DBNull.Value;
                }
            }

            LogLog.Debug("log4net: AdoNetOSAppender.FormatValue: parameterName   = " + param.ParameterName);
            LogLog.Debug("log4net: AdoNetOSAppender.FormatValue: parameterDBType = " + param.DbType.ToString());
            // Runs after the null check, so formattedValue is never null here.
            LogLog.Debug("log4net: AdoNetOSAppender.FormatValue: formattedValue  = " + ((formattedValue).ToString()));
            param.Value = formattedValue;
        }

        public virtual void SetLoggerIDValue(IDbCommand command, Int64 loggerID)
        {
            IDbDataParameter param = (IDbDataParameter)command.Parameters[m_parameterName];
            // Overwrites whatever FormatValue stored, so the order of the two calls decides the
            // final value.
            param.Value = loggerID;
        }
        #endregion
    }
}
