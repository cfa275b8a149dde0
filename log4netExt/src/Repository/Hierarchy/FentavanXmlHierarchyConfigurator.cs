using System.Collections.Generic;
using System.Xml;
using log4net.Appender;
using log4net.Core;

namespace log4net.Repository.Hierarchy
{
    /// <summary>
    /// The stock XML configurator plus: listeners of re-configured loggers are removed before
    /// parsing, loggers the XML no longer names are reset, appenders that know their application
    /// (<see cref="IOptionHandlerExtended"/>) get the hierarchy's application and instance, and the
    /// optional attribute <c>performanceCounting</c> of the root element switches counting.
    /// </summary>
    public class FentavanXmlHierarchyConfigurator : XmlHierarchyConfigurator
    {
        private readonly FentavanHierarchy m_hierarchy;

        public FentavanXmlHierarchyConfigurator(FentavanHierarchy hierarchy) : base(hierarchy)
        {
            m_hierarchy = hierarchy;
        }

        public new void Configure(XmlElement element)
        {
            HashSet<Logger> configuredLoggers = new HashSet<Logger>();
            if (element != null)
            {
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child == null)
                        continue;
                    Logger logger = null;
                    if (child.LocalName == "root")
                        logger = m_hierarchy.Root;
                    else if (child.LocalName == "logger" && child.GetAttribute("name").Length > 0)
                        logger = m_hierarchy.GetLogger(child.GetAttribute("name")) as Logger;
                    if (logger == null)
                        continue;
                    configuredLoggers.Add(logger);
                    ExtendedLogger extendedLogger = logger as ExtendedLogger;
                    if (extendedLogger != null)
                        extendedLogger.RemoveAllListener();
                }
                string performanceCounting = element.GetAttribute("performanceCounting");
                if (performanceCounting.Length > 0)
                    m_hierarchy.PerformanceCountingEnabled = bool.Parse(performanceCounting);
            }

            base.Configure(element);

            m_hierarchy.ResetUnusedLoggers(configuredLoggers);

            foreach (IAppender appender in m_hierarchy.GetAppenders())
            {
                IOptionHandlerExtended extended = appender as IOptionHandlerExtended;
                if (extended != null)
                    extended.ActivateOptions(m_hierarchy.ApplicationName, m_hierarchy.InstanceName);
            }
        }
    }
}
