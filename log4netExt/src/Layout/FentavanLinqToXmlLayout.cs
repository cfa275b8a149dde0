/*
 * Formats each logging event as one indented LoggingEvent XML element built with LINQ to XML,
 * writing each property as a serialized DictionaryEntry element. It can also read such a file back
 * into LoggingEvent objects. ActivateOptions must run first: it creates the level map and the
 * property serializer that formatting and parsing depend on. Format wraps the caller's writer so
 * that closing the per-event XML writer leaves the output stream open. Reading takes two steps:
 * ReadFile wraps the concatenated event elements in a LoggingEvents root and parses them, then
 * ParseDocument rebuilds each event and maps its level name through the level map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Util;


namespace log4net.Layout
{
	/// <summary>
	/// Layout that formats the log events as XML elements.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An output is produced in the form of XML.
	/// </para>
	/// </remarks>
	public class LinqToXmlLayout : XmlLayoutBase
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <remarks>
		/// <para>
		/// The <b>LinqToXmlLayout</b> does not use a prefix by default.
		/// </para>
		/// </remarks>
		public LinqToXmlLayout() : base()
		{
		}

		/// <summary>
		/// Constructs an LinqToXmlLayout.
		/// </summary>
		/// <param name="locationInfo">The location info flag</param>
		public LinqToXmlLayout(bool locationInfo) : base(locationInfo)
		{
		}

		#endregion Constructors

		#region Public Instance Properties

		/// <summary>
		/// The prefix is applied to the element-name fields only inside ActivateOptions. A change
		/// made afterwards takes effect only after reactivation.
		/// </summary>
		public string Prefix
		{
			get { return m_prefix; }
			set { m_prefix = value; }
		}
        /// <summary>
        /// Gets or sets a value indicating whether to base64 encode the message.
        /// </summary>
        /// <value>
        /// <c>true</c> if the log message should be base64 encoded; otherwise, <c>false</c>.
        /// </value>
        public bool Base64EncodeMessage
        {
            get { return m_base64Message; }
            set { m_base64Message = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to base64 encode the property values.
        /// </summary>
        /// <value>
        /// <c>true</c> if the property values should be base64 encoded; otherwise, <c>false</c>.
        /// </value>
        public bool Base64EncodeProperties
        {
            get { return m_base64Properties; }
            set { m_base64Properties = value; }
        }

        #endregion Public Instance Properties

        #region Override Implementation of LayoutSkeleton

		/// <summary>
		/// Initialize layout options
		/// </summary>
		/// <remarks>
		/// <para>
		/// This is part of the <see cref="log4net.Core.IOptionHandler"/> delayed object
		/// activation scheme. The <see cref="ActivateOptions"/> method must 
		/// be called on this object after the configuration properties have
		/// been set. Until <see cref="ActivateOptions"/> is called this
		/// object is in an undefined state and must not be used. 
		/// </para>
		/// <para>
		/// If any of the configuration properties are modified then 
		/// <see cref="ActivateOptions"/> must be called again.
		/// </para>
		/// </remarks>
		override public void ActivateOptions()
		{
			// A fresh hierarchy is created solely to obtain its level map. ParseDocument later
			// uses that map to turn level names back into Level objects.
			Hierarchy h = new FentavanHierarchy();

			m_levelMap = h.LevelMap;

            base.ActivateOptions();
            // Created once per activation and reused by FormatXml for every property entry of
            // every event.
            m_serializerDictionaryEntry = new XmlSerializer(typeof(DictionaryEntry));

			// A null or empty prefix leaves the bare names in place. With the default prefix, the
			// event element name becomes "log4net:event".
			if (m_prefix != null && m_prefix.Length > 0)
			{
				m_elmEvent     = m_prefix + ":" + ELM_EVENT;
				m_elmMessage   = m_prefix + ":" + ELM_MESSAGE;
				m_elmProperties = m_prefix + ":" + ELM_PROPERTIES;
				m_elmData      = m_prefix + ":" + ELM_DATA;
				m_elmException = m_prefix + ":" + ELM_EXCEPTION;
				m_elmLocation  = m_prefix + ":" + ELM_LOCATION;
			}
		}

		/// <summary>
		/// Actually do the writing of the xml
		/// </summary>
		/// <param name="writer">the writer to use</param>
		/// <param name="loggingEvent">the event to write</param>
		override public void Format(TextWriter writer, LoggingEvent loggingEvent)
		{
            try
            {
                // This check sits inside the try, so a null event is caught below like any other
                // failure. The caller sees no exception, and only an empty line is written to the
                // console.
                if(loggingEvent == null)
                {
                    throw new ArgumentNullException("loggingEvent");
                }

                // The XmlTextWriter closes this wrapper, not the caller's writer, when it is
                // closed after each event. The wrapper is a single instance per layout, attached
                // and detached around every call.
                m_protectCloseTextWriter.Attach(writer);
                XmlTextWriter xmlWriter = new XmlTextWriter(m_protectCloseTextWriter);

                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.Namespaces = true;
                FormatXml(xmlWriter, loggingEvent);
                // A newline after each element keeps events on separate lines. A file therefore
                // becomes a plain run of LoggingEvent elements, which ReadFile expects.
                xmlWriter.WriteWhitespace(SystemInfo.NewLine);
                xmlWriter.Close();

                // Detaching stops the layout from holding on to the caller's writer between calls.
                m_protectCloseTextWriter.Attach(null);
            }
            catch (Exception)
            {
                Console.WriteLine("");
            }
		}

        #endregion Override Implementation of LayoutSkeleton

        #region Override Implementation of XmlLayoutBase

        /// <summary>
        /// Does the actual writing of the XML.
        /// </summary>
        /// <param name="writer">The writer to use for output</param>
        /// <param name="loggingEvent">the event to render</param>
        /// <remarks>
        /// <para>
        /// It is the responsibility of the caller to ensure that the returned writer is
        /// closed.
        /// </para>
        /// <para>
        /// One <c>LoggingEvent</c> element is written per event, holding the event data
        /// and its properties.
        /// </para>
        /// </remarks>
        override protected void FormatXml(XmlWriter writer, LoggingEvent loggingEvent)
        {
            try
            {
                // Child elements are written in a fixed order and read back by name in
                // ParseDocument. Level and TimeStamp are written as text; ParseDocument turns them
                // back into objects with the level map lookup and DateTime.Parse.
                XElement LoggingEventData = new XElement("LoggingEvent",
                    new XElement("LoggerName", loggingEvent.LoggerName),
                    new XElement("Domain", loggingEvent.Domain),
                    new XElement("Fix", loggingEvent.Fix),
                    new XElement("Identity", loggingEvent.Identity),
                    new XElement("Level", loggingEvent.Level),
                    new XElement("MessageObject", loggingEvent.MessageObject),
                    new XElement("RenderedMessage", loggingEvent.RenderedMessage),
                    new XElement("ThreadName", loggingEvent.ThreadName),
                    new XElement("TimeStamp", loggingEvent.TimeStamp),
                    new XElement("UserName", loggingEvent.UserName));

                // A Properties element is always added, so an event with no properties still gets
                // an empty one.
                XElement Properties = new XElement("Properties");
                PropertiesDictionary loggerProperties = loggingEvent.GetProperties();
                if (loggerProperties.Count > 0)
                {
                    
                    foreach (DictionaryEntry de in loggerProperties)
                    {
                        // Each entry becomes the detached root element produced by the serializer
                        // extension, so it can be added directly under Properties.
                        Properties.Add(m_serializerDictionaryEntry.SerializeAsXElement(de));
                    }
                }

                LoggingEventData.Add(Properties);

                LoggingEventData.WriteTo(writer);
            }
            catch (Exception ex)
            {
                // Any failure while building or writing the element is logged with an empty
                // message, and Format carries on as if the event had been written.
                LogLog.Error("", ex);
            }
        }
        #endregion Override Implementation of XmlLayoutBase

        /// <summary>
        /// Returns null when the file is missing, when its trimmed text is shorter than two
        /// characters, or when parsing fails.
        /// </summary>
        public XDocument ReadFile(string fileName, System.Text.Encoding encoding)
        {
            
            XDocument doc = null;

            StringBuilder xmlString = new StringBuilder();

            if (File.Exists(fileName))
            {
                try
                {
                    string text = File.ReadAllText(fileName, encoding).Trim();

                    if (text.Length >= 2)
                    {
                        StringWriter sw;
                        
                        // Only text that starts and ends with a LoggingEvent tag is wrapped. Any
                        // other content leaves the buffer empty, so Parse throws, the error is
                        // logged, and null is returned.
                        if (text.StartsWith("<LoggingEvent>") && text.EndsWith("</LoggingEvent>"))
                        {
                            sw = new StringWriter(xmlString);
                            sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                            // A file of several events has several top-level elements, which is
                            // not a well-formed document. The synthetic LoggingEvents root makes
                            // it parseable.
                            sw.WriteLine("<LoggingEvents>");
                            sw.Write(text);
                            sw.WriteLine("</LoggingEvents>");
                            sw.Close();
                        }

                        string xmlDoc = xmlString.ToString();

                        doc = XDocument.Parse(xmlDoc);
                    }
                }
                catch (Exception ex)
                {
                    LogLog.Error("LinqToXmlLayout: Could not parse document '" + fileName + "'", ex);
                }
            }

            return doc;
        }

        /// <summary>
        /// Always returns a list, never null. A null document gives an empty list.
        /// </summary>
        public List<LoggingEvent> ParseDocument(XDocument doc2)
        {
            List<LoggingEvent> events = new List<LoggingEvent>();

            if (doc2 != null)
            {
                try
                {
                    // The query is only evaluated when the loop below enumerates it. A missing
                    // LoggingEvents root or a missing child element therefore throws inside the
                    // loop. The outer catch ends parsing there, but events already added stay in
                    // the returned list.
                    var logNachrichten = from eve in ((doc2.Element("LoggingEvents")).Descendants("LoggingEvent")) 
                                        select new
                                        {
                                            LoggerName = eve.Element(XName.Get("LoggerName")).Value,
                                            Domain = eve.Element(XName.Get("Domain")).Value,
                                            Fix = eve.Element(XName.Get("Fix")).Value,
                                            Identity = eve.Element(XName.Get("Identity")).Value,
                                            Level = eve.Element(XName.Get("Level")).Value,
                                            MessageObject = eve.Element(XName.Get("MessageObject")).Value,
                                            RenderedMessage = eve.Element(XName.Get("RenderedMessage")).Value,
                                            ThreadName = eve.Element(XName.Get("ThreadName")).Value,
                                            TimeStamp = eve.Element(XName.Get("TimeStamp")).Value,
                                            UserName = eve.Element(XName.Get("UserName")).Value,
                                            Properties = eve.Elements(XName.Get("Properties"))
                                        };
                    
                    foreach (var log in logNachrichten)
                    {
                        LoggingEventData evData = new LoggingEventData();
                        PropertiesDictionary dict = new PropertiesDictionary();

                        Hierarchy hier2 = new FentavanHierarchy();

                        var levelMap = hier2.LevelMap;
                        
                        levelMap.Add(levelMap.LookupWithDefault(FentavanLevel.Report));

                        evData.Domain = log.Domain;
                        evData.Identity = log.Identity;
                        // m_levelMap is only set by ActivateOptions, so parsing needs an activated
                        // layout. The stored level name is looked up in that map.
                        evData.Level = m_levelMap[log.Level];
                        evData.LoggerName = log.LoggerName;
                        // The message is restored from the MessageObject text, as a string.
                        evData.Message = log.MessageObject;
                        evData.ThreadName = log.ThreadName;
                        // An unparsable timestamp throws and stops the whole parse through the
                        // outer catch.
                        evData.TimeStamp = DateTime.Parse(log.TimeStamp);
                        evData.UserName = log.UserName;

                        // Each child node of the Properties element is deserialized on its own, so
                        // one bad entry does not affect the others.
                        foreach (var pr in log.Properties.Nodes())
                        {
                            XmlSerializer xs = new XmlSerializer(typeof(DictionaryEntry));
                            DictionaryEntry de = new DictionaryEntry();

                            try
                            {
                                using (XmlReader reader = pr.CreateReader())
                                {
                                    de = (DictionaryEntry)xs.Deserialize(reader);
                                }
                            }
                            catch (Exception ex)
                            {
                                // On failure de stays default with a null Key, and the check below
                                // skips it.
                                LogLog.Error("LinqToXmlLayout: Could not serialize event property", ex);
                            }
                            // Keys are stored as strings. If the same key appears twice, the later
                            // value overwrites the earlier one.
                            if (de.Key != null) dict[de.Key.ToString()] = de.Value;
                        }

                        evData.Properties = dict;

                        events.Add(new LoggingEvent(evData));
                    }
                }
                catch (Exception ex)
                {
                    LogLog.Error("LinqToXmlLayout: Could not parse Document", ex);
                }
            }

            return events;
        }


        #region Private Instance Fields

        /// <summary>
        /// The prefix to use for all element names
        /// </summary>
        private string m_prefix = PREFIX;

        /// <summary>
        /// The element name for an event
        /// </summary>
        private string m_elmEvent = ELM_EVENT;

        /// <summary>
        /// The element name for a message
        /// </summary>
        private string m_elmMessage = ELM_MESSAGE;

        /// <summary>
        /// The element name for the start of a <c>log4j:data</c> set
        /// </summary>
        private string m_elmData = ELM_DATA;

        /// <summary>
        /// The element name for the start of a <c>log4j:properties</c> set
        /// </summary>
        private string m_elmProperties = ELM_PROPERTIES;

        /// <summary>
        /// The element name for an exception
        /// </summary>
        private string m_elmException = ELM_EXCEPTION;

        /// <summary>
        /// The element name for location info
        /// </summary>
        private string m_elmLocation = ELM_LOCATION;

        /// <summary>
        /// The message should be base-64 encoded
        /// </summary>
        private bool m_base64Message = false;

        /// <summary>
        /// The properties xml-tag should be base-64 encoded
        /// </summary>
        private bool m_base64Properties = false;

        /// <summary>
        /// Object to use to convert properties to xml
        /// </summary>
        private XmlSerializer m_serializerDictionaryEntry;

        /// <summary>
        /// Null until ActivateOptions runs.
        /// </summary>
        private LevelMap m_levelMap;
        #endregion Private Instance Fields
        #region Private Static Fields

        /// <summary>
        /// Protects the writer passed to <see cref="Format"/> from being closed.
        /// </summary>
        /// <remarks>
        /// This is passed to the xml writer, ensuring that it does not close the 
        /// underlying writer before we are ready.
        /// </remarks>
        private readonly ProtectCloseTextWriter m_protectCloseTextWriter = new ProtectCloseTextWriter(null);

        /// <summary>
        /// The prefix to use for all generated element names
        /// </summary>
        private const string PREFIX = "log4net";

        /// <summary>
        /// These are the base element names that ActivateOptions joins with the prefix.
        /// </summary>
        private const string ELM_EVENT = "event";
        private const string ELM_MESSAGE = "message";
        private const string ELM_PROPERTIES = "properties";
        private const string ELM_GLOBAL_PROPERTIES = "global-properties";
        private const string ELM_DATA = "data";
        private const string ELM_EXCEPTION = "exception";
        private const string ELM_LOCATION = "locationInfo";

        private const string ATTR_LOGGER = "logger";
        private const string ATTR_TIMESTAMP = "timestamp";
        private const string ATTR_LEVEL = "level";
        private const string ATTR_THREAD = "thread";
        private const string ATTR_DOMAIN = "domain";
        private const string ATTR_IDENTITY = "identity";
        private const string ATTR_USERNAME = "username";
        private const string ATTR_CLASS = "class";
        private const string ATTR_METHOD = "method";
        private const string ATTR_FILE = "file";
        private const string ATTR_LINE = "line";
        private const string ATTR_NAME = "name";
        private const string ATTR_VALUE = "value";

        #endregion Private Static Fields

    }

    /// <summary>
    /// Serializes any object into a fresh XDocument through its XmlWriter, then returns that
    /// document's root element.
    /// </summary>
    internal static class XmlSerializerExtension
    {
        /// <returns>root element with no parent</returns>
        public static XElement SerializeAsXElement(this XmlSerializer xs, Object o)
        {
            XDocument doc = new XDocument();

            // Serialize to the document
            using (var writer = doc.CreateWriter())
            {
                xs.Serialize(writer, o);
            }

            XElement ret = doc.Root;

            // Remove from the document so ret has no parent
            ret.Remove();

            return ret;
        }
    }
}
