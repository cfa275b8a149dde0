/*
 * Builds item configurations for the communication item tests from XML string fragments. Config
 * writes the document to a temp file and loads it through a ConfigManager whose XML provider is
 * rooted at /Config, and Manager wraps the result in an ItemManager. TestConfigManager serves
 * subtrees of an in-memory document instead and stubs every other member. TestSync queues each
 * BeginInvoke onto one background thread. ChangeRecorder and WaitFor let a test block for up to 20
 * seconds until an asynchronous item change or condition arrives.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Xml;
using MiveTra.Base.Communication.Items;
using MiveTra.Base.Communication.Items.Config;
using MiveTra.Base.Config;
using MiveTra.Base.Interfaces;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    /// <summary>
    /// Config manager over one XML document: GetXml returns the node at the path as a document.
    /// </summary>
    internal sealed class TestConfigManager : IConfigManager
    {
        /// <summary>
        /// Loaded once in the constructor; GetXml hands out copies of its subtrees, so callers
        /// never get nodes of this document.
        /// </summary>
        private readonly XmlDocument _Document = new XmlDocument();

        public TestConfigManager(string xml)
        {
            _Document.LoadXml(xml);
        }

        public XmlDocument GetXml(string path)
        {
            // The path is an XPath expression evaluated from the document root, e.g.
            // "/Config/Controller/LogicalItems" selects that element; a path that matches nothing
            // yields null.
            XmlNode node = _Document.SelectSingleNode(path);
            if (node == null)
                return null;
            XmlDocument result = new XmlDocument();
            // A node owned by another document cannot be appended directly, so ImportNode with
            // deep set to true copies the node and all its descendants into the new document
            // first.
            result.AppendChild(result.ImportNode(node, true));
            return result;
        }

        /// <summary>
        /// The remaining members are inert; GetLocalizedText returns the text id unchanged, so
        /// localized output equals the ids the caller passed.
        /// </summary>
        public string GetValue(string path) { return null; }
        public ResourceManager GetResourceManager(string configurationEntryPath) { return null; }
        public string GetLocalizedText(string textId, string configurationEntryPath, CultureInfo culture) { return textId; }
        public void AddProvider(ProviderConfig provider) { }
        public void LoadControlData() { }
        public event EventHandler MachineEnvironmentChanged { add { } remove { } }
    }

    /// <summary>
    /// Sync object that always asks for marshalling and runs the delegates in order on its own thread.
    /// </summary>
    internal sealed class TestSync : ISynchronizeInvoke
    {
        /// <summary>
        /// Drained only by the thread the constructor starts, so queued delegates run one at a
        /// time, in the order BeginInvoke added them.
        /// </summary>
        private readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();
        /// <summary>
        /// Counts BeginInvoke calls; the increment is interlocked because callers may be on any
        /// thread.
        /// </summary>
        public int Calls;

        public TestSync()
        {
            Thread thread = new Thread(() => { foreach (Action action in _Queue.GetConsumingEnumerable()) action(); });
            // A background thread does not keep the process alive; the queue is never completed,
            // so the loop runs until the process ends.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Always true, so callers that check it take the marshalling path instead of calling
        /// directly.
        /// </summary>
        public bool InvokeRequired { get { return true; } }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            Interlocked.Increment(ref Calls);
            _Queue.Add(() => method.DynamicInvoke(args));
            // No IAsyncResult is handed out, and EndInvoke returns null whatever it is given.
            return null;
        }

        public object EndInvoke(IAsyncResult result) { return null; }
        /// <summary>
        /// Unlike BeginInvoke, runs synchronously on the calling thread and bypasses the queue.
        /// </summary>
        public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
    }

    /// <summary>
    /// Records the change events of an item.
    /// </summary>
    internal sealed class ChangeRecorder
    {
        private readonly BlockingCollection<ItemValueResult> _Changes = new BlockingCollection<ItemValueResult>();

        public ChangeRecorder(Item item)
        {
            // Subscribes at construction, so only changes raised after the recorder exists are
            // seen; the event may fire on any thread, and the blocking collection takes those
            // adds.
            item.Changed += (s, e) => _Changes.Add(e.Result);
        }

        /// <summary>
        /// Waits (at most 20 s) for the next change that matches.
        /// </summary>
        public ItemValueResult Next(Func<ItemValueResult, bool> match)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            ItemValueResult result;
            // Each TryTake waits only for the time left until the deadline, clamped at zero: after
            // 15 s it waits at most 5 s more. Results that do not match are discarded, so a later
            // Next call cannot see them.
            while (_Changes.TryTake(out result, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero))
            {
                if (match(result))
                    return result;
            }
            throw new TimeoutException("no matching change");
        }
    }

    internal static class Test
    {
        public const string Host = "127.0.0.1";

        public static string UniqueName(string prefix)
        {
            // The "N" format gives 32 hex digits without hyphens; the first 8 are kept, so "Item"
            // becomes "Item" followed by 8 hex characters.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// An item configuration document under /Config/Controller/LogicalItems.
        /// </summary>
        public static string ConfigXml(string interfaces, string items, string rest = "")
        {
            // xsi is declared on LogicalItems so that the xsi:type attributes in the inserted
            // fragments resolve; the fragments and rest are inserted as given, without escaping.
            return "<Config><Controller><LogicalItems xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + "<Interfaces>" + interfaces + "</Interfaces><ItemMappings>" + items + "</ItemMappings>" + rest
                + "</LogicalItems></Controller></Config>";
        }

        public static string OcciInterface(string id, string server, string prefix = "")
        {
            // Each interface type spells its own attribute names (hostname and serverName here,
            // Hostname and ServerName below); both connect to the loopback host.
            return "<Interface xsi:type=\"Occi\" id=\"" + id + "\" hostname=\"" + Host + "\" serverName=\"" + server + "\" QualifiedItemPrefix=\"" + prefix + "\" />";
        }

        public static string PifInterface(string id, string server)
        {
            return "<Interface xsi:type=\"PlcItemFactoryOPC\" id=\"" + id + "\" Hostname=\"" + Host + "\" ServerName=\"" + server + "\" ActivationContext=\"No\" QualifiedItemPrefix=\"\" />";
        }

        public static string ItemXml(string qualifiedId, string provider, string address, string conversion = null)
        {
            // id and qualifiedItemId both get qualifiedId; the conversion attribute is written
            // only when a conversion is passed.
            return "<Item xsi:type=\"Item\" id=\"" + qualifiedId + "\" qualifiedItemId=\"" + qualifiedId + "\" provider=\"" + provider + "\" address=\"" + address + "\""
                + (conversion == null ? "" : " conversion=\"" + conversion + "\"") + " />";
        }

        /// <summary>
        /// The item configuration as a program loads it: the XML file mounted in the ConfigManager's tree.
        /// </summary>
        public static ItemManagerConfig Config(string xml)
        {
            // A GUID in the name gives each call its own file, so tests running in parallel do not
            // overwrite each other.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "items_" + Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(file, xml);
            try
            {
                ConfigConfig configConfig = new ConfigConfig();
                configConfig.Providers.Add(new XmlProviderConfig { LogicalRootNode = "/Config", ConfigFileName = file });
                return ItemManagerConfig.Load(new ConfigManager(configConfig));
            }
            finally
            {
                // The file exists only during this call; it is deleted whether Load returns or
                // throws.
                System.IO.File.Delete(file);
            }
        }

        public static ItemManager Manager(string xml)
        {
            return new ItemManager(Config(xml));
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                // Fails the test once the 20 s deadline has passed; until then the condition is
                // polled every 5 ms.
                Assert.True(DateTime.UtcNow < end, "condition not reached");
                Thread.Sleep(5);
            }
        }
    }
}
