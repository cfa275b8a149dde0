using System;
using Microsoft.Win32;
using log4net.Core;
using InstallationTarget = log4net.Util.ConstantDefinitions.InstallationTarget;

namespace log4net.Interfaces
{
    /// <summary>
    /// Machine and installation definitions of the logging extension (see <see cref="FentavanLoggingDefinitions"/>).
    /// </summary>
    public interface IFentavanLoggingDefinitions
    {
        Version Version { get; }
        string RegistryIdApplicationName { get; }
        string RegistryIdLog4NetExtVersion { get; }
        string RegistryIdApplicationDirectory { get; }
        string RegistryIdInstanceName { get; }
        string RegistryIdInstallationTarget { get; }
        string RegistryIdProcessName { get; }
        string RegistryIdLogFileName { get; }
        string RegistryIdMaRDisabled { get; }
        string RegistryIdReportingConfigDirectory { get; }
        string RegistrySubKeyNameConfiguredLogger { get; }
        string RegistrySubKeyNameUsedLogger { get; }
        string RegistryKeyNameFentavanLoggingServiceConfig { get; }
        RegistryKey RegistryConfigurationBaseKey { get; }
        bool MaREnabled { get; }
        string FentavanMachineNumber { get; }
        string FentavanHostName { get; }
        string ReportingConfigDirectory { get; }
        DateTime RefDateForDuration { get; }
        InstallationTarget InstallationTarget { get; }
    }

    /// <summary>
    /// Creates the OpenSchema tables of a database.
    /// </summary>
    public interface ISqlHelper
    {
        void CreateOpenSchemaTables(string connectionString, string mainTableName, IErrorHandler errorHandler);
    }
}

namespace log4net
{
    /// <summary>
    /// State of the remote logging server as seen by the remoting appender.
    /// </summary>
    public enum ServerStatus
    {
        Available,
        NotAvailable
    }
}

namespace log4net.Repository
{
    /// <summary>
    /// A repository that belongs to one application instance.
    /// </summary>
    public interface IFentavanRepository
    {
        string UniqueName { get; }
        string ApplicationName { get; }
        string InstanceName { get; }
    }
}

namespace log4net.Repository.Hierarchy
{
    /// <summary>
    /// Kind of a <see cref="FentavanHierarchy"/>. <c>Main</c> and <c>DefaultHierarchy</c> are the
    /// logging hierarchy under other names (same value).
    /// </summary>
    public enum FentavanHierarchyType
    {
        Logging = 0,
        Reporting = 1,
        Main = Logging,
        DefaultHierarchy = Logging
    }
}

namespace log4net.Core
{
    /// <summary>
    /// Option handler that also learns the application and instance of its repository.
    /// </summary>
    public interface IOptionHandlerExtended : IOptionHandler
    {
        void ActivateOptions(string applicationName, string instanceName);
    }

    /// <summary>
    /// Appender that takes update rules (correlation).
    /// </summary>
    public interface IAppenderUpdatable
    {
        void AddUpdateValue(log4net.Appender.IUpdate updateValue);
        System.Collections.ArrayList GetUpdateValues { get; }
        System.Collections.Generic.List<log4net.Appender.AdoNetOSAppenderParameter> Parameters { get; }
        void RemoveAllUpdateValues();
        void DoUpdate(System.Data.IDbTransaction dbTran);
    }

    /// <summary>
    /// The REPORT level of business records.
    /// </summary>
    public static class FentavanLevel
    {
        /// <summary>
        /// Between Fatal (110000) and Emergency (120000).
        /// </summary>
        public static readonly Level Report = new Level(115000, "REPORT");
    }
}

namespace log4net.Listener
{
    /// <summary>
    /// Something attached to a logger by configuration (<c>&lt;listener type="..."&gt;</c>).
    /// </summary>
    public interface IListener
    {
        bool Activate(ILogger logger);
        void Close();
    }
}

namespace log4net.Context
{
    /// <summary>
    /// A property bag handed to loggers.
    /// </summary>
    public interface IContext
    {
        void Add(string key, object value);
        void Remove(string key);
        void Clear();
        int Count();
        bool Contains(string key);
        string[] GetKeys();
        log4net.Util.ReadOnlyPropertiesDictionary GetDictionary();
    }
}

namespace log4net.Filter
{
    /// <summary>
    /// Combination of the nested filters.
    /// </summary>
    public enum FilterModes
    {
        AND,
        OR
    }

    /// <summary>
    /// A filter tree node: own filter chain plus nested filters, combined by <see cref="FilterMode"/>.
    /// </summary>
    public interface INestedFilter : IOptionHandler
    {
        FilterDecision Decide(LoggingEvent loggingEvent);
        bool PreFilterCheck();
        IFilter FilterHead { get; }
        INestedFilter NestedFilterHead { get; }
        FilterModes FilterMode { get; set; }
        void AddFilter(IFilter filter);
        void AddNestedFilter(INestedFilter nestedFilter);
        bool Inverted { get; set; }
        INestedFilter Next { get; set; }
        IErrorHandler ErrorHandler { get; set; }
    }

    /// <summary>
    /// A chain link holding a nested filter.
    /// </summary>
    public interface IFentavanFilter
    {
        INestedFilter NestedFilter { get; set; }
        IFentavanFilter Next { get; set; }
    }

    /// <summary>
    /// Message filter for the property named by <see cref="Key"/>.
    /// </summary>
    public class FentavanPropertyFilter : FentavanMessageFilter
    {
        public string Key { get; set; }
    }

    public partial class NestedFilter
    {
        /// <summary>
        /// True when the filter has something to decide with.
        /// </summary>
        public override bool PreFilterCheck()
        {
            return FilterHead != null || NestedFilterHead != null;
        }
    }
}

namespace log4net.Appender
{
    /// <summary>
    /// An update rule for already written rows (correlation).
    /// </summary>
    public interface IUpdate
    {
        object Key { get; set; }
        object NewValue { get; set; }
        log4net.Filter.INestedFilter TargetFilter { get; set; }
        LoggingEvent Event { get; set; }
        bool GetADOCommandBaseCond(System.Data.IDbCommand command, AdoNetOSAppender app);
        string GetAdoNetUpdateCommand(string mainLoggingTab, string openSchemaContextTab);
    }

    public abstract partial class UpdateSkeleton
    {
        public abstract string GetAdoNetUpdateCommand(string mainLoggingTab, string openSchemaContextTab);
    }
}

namespace log4net.Appender.CorrelationAppender
{
    /// <summary>
    /// Copies a value from source events into later target events.
    /// </summary>
    public interface ICorrelation
    {
        void Correlate(LoggingEvent loggingEvent);
        IUpdate GetUpdateRule(LoggingEvent loggingEvent, IAppenderUpdatable app);
        CorrelationSource Source { get; set; }
        CorrelationTarget Target { get; set; }
        object GetNewValue(LoggingEvent loggingEvent);
        void Write(LoggingEvent loggingEvent);
    }
}
