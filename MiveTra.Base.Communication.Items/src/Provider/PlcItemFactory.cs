/*
 * Provides a PLC items provider that sends every operation through one COM factory object, using
 * one of four driver address layouts and, optionally, a registration-free activation context built
 * from a manifest. The constructor derives the server address from the configuration's concrete
 * type, sets up the activation context, creates the factory and configures it. Connect builds a
 * description and a COM item for each item with a valid address, attaches a provider item to it,
 * and hands the whole batch to the factory. Disconnect, Read, Write and ChangeAutoUpdate collect
 * the COM items behind already attached provider items and call the matching group method. Each
 * group call returns an out array of per-item exceptions aligned with its input batch, and these
 * are mapped back to input indices as results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Threading.Tasks;

using MiveTra.Base.Communication.Items.Browse;
using MiveTra.Base.Communication.Items.Config;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items.Provider
{
	 [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "A Refactoring of this has definitely to be done")]
	internal sealed partial class PlcItemFactory : ProviderBase
	{

		 #region Fields

		 /// <summary>
		 /// The file name is combined with Path.Exe when an existing manifest is used, and with the
		 /// executing assembly's directory when CreateManifestFile writes it.
		 /// </summary>
		 private const string _ManifestFileName = "PlcItemFactoryCom.RegFreeCOM.manifest";
		 /// <summary>
		 /// Each array lists, in order, the server address keys that GetPifAddress reads for one
		 /// driver. Driver always comes first, so an item address starts with the driver name, the
		 /// same layout GetServerAddress builds for the provider.
		 /// </summary>
		 private static readonly PlcItemFactoryServerAddress[] _DaisServerElements = new[] { PlcItemFactoryServerAddress.Driver, PlcItemFactoryServerAddress.HostName, PlcItemFactoryServerAddress.ServerName };
		 private static readonly PlcItemFactoryServerAddress[] _OpcServerElements = new[] { PlcItemFactoryServerAddress.Driver, PlcItemFactoryServerAddress.HostName, PlcItemFactoryServerAddress.ServerName };
		 private static readonly PlcItemFactoryServerAddress[] _AdsServerElements = new[] { PlcItemFactoryServerAddress.Driver, PlcItemFactoryServerAddress.AmsNetId, PlcItemFactoryServerAddress.Port };
		 private static readonly PlcItemFactoryServerAddress[] _OpcUaServerElements = new[] { PlcItemFactoryServerAddress.Driver, PlcItemFactoryServerAddress.Url, PlcItemFactoryServerAddress.Namespace };
		 /// <summary>
		 /// Keys are the driver enum's ToString text, and the default string comparer is
		 /// case-sensitive, so an item's Driver value must match that text exactly or the item gets
		 /// UnknownDriver.
		 /// </summary>
		 private static readonly Dictionary<string, PlcItemFactoryServerAddress[]> _AddressDictionary =
			new Dictionary<string, PlcItemFactoryServerAddress[]>
				 {
					{PlcItemFactoryDriver.DAIS.ToString(), _DaisServerElements},
					{PlcItemFactoryDriver.OPC.ToString(), _OpcServerElements},
					{PlcItemFactoryDriver.ADS.ToString(), _AdsServerElements},
					{PlcItemFactoryDriver.OPC_UA.ToString(), _OpcUaServerElements}
				 };
		 private static readonly ILogger _Logger = LogManager.GetLogger(typeof(PlcItemFactory));
		 /// <summary>
		 /// Serves both as the lock object for creating the manifest and as a flag that is set to
		 /// true once the file has been written.
		 /// </summary>
		 private static Object _ManifestFileCreated = (Object)false;
		 /// <summary>
		 /// Holds the items whose batch initialization succeeded, guarded by locking the collection
		 /// itself. SetProviderState reads it to push state changes to items, and Dispose reads it
		 /// to disconnect whatever is left.
		 /// </summary>
		 private readonly Collection<Item> _ConnectedItems = new Collection<Item>();
		 /// <summary>
		 /// Created once in the constructor; every group call in this class goes through it.
		 /// </summary>
		 private readonly PlcItemFactoryComLib.Factory _Pif;
		 /// <summary>
		 /// Holds the driver name followed by two driver-specific strings, e.g. {"ADS", amsNetId,
		 /// port}. It is compared element by element against the addresses reported in connection
		 /// state callbacks.
		 /// </summary>
		 private readonly String[] _ServerAddress;
		 /// <summary>
		 /// Stays null when no registration-free activation is configured; RegFreeCall then runs
		 /// its delegates directly.
		 /// </summary>
		 private ActivationContext _ActivationContext;
		 /// <summary>
		 /// Starts at the enum's default value and changes only through SetProviderState.
		 /// </summary>
		 private ProviderState _ProviderState;

		 #endregion

		 #region Constructor

		 /// <summary>
		 /// The order of steps matters: the activation context must exist before the factory is
		 /// created and before its handle is passed to setActivationContext, and configuration is
		 /// applied last inside the same context. Any failure is logged and rethrown, so no partly
		 /// built provider is returned.
		 /// </summary>
		 public PlcItemFactory(PlcItemFactoryBase configuration, IDictionary<PlcItemFactoryConfiguration, String> additionalConfiguration = null)
		 {
			 _Logger.Debug("Construct Items-Provider PlcItemfactory");

			 try
			 {
				 if (configuration == null)
					 throw new ArgumentNullException("configuration");

				 //figure out what provider the provider configuration is for
				 //and create the driver specific server address accordingly
				 _ServerAddress = GetServerAddress(configuration);

				 CreateActivationContext(configuration.ActivationContext);

				 // With an activation context the COM object is created on a pool thread; without
				 // one it is created on the calling thread.
				 _Pif = CreatePlcObjectInMtaThread<PlcItemFactoryComLib.Factory>(_ActivationContext, () => new PlcItemFactoryComLib.FactoryClass());

				 if (_Pif == null)
					throw new InvalidOperationException("Couldn't create factory object");

				 // The factory is given the context handle only when a context was actually
				 // created.
				 if(_ActivationContext != null)
					RegFreeCall(_ActivationContext, () => { _Pif.setActivationContext(((IntPtr)_ActivationContext.Handle).ToInt32());});

				 RegFreeCall(_ActivationContext, () => ConfigurePif(configuration, additionalConfiguration, _Pif));
			}
			 catch (Exception e)
			 {
				 _Logger.Error(null, e);
				 throw;
			 }
		 }
		 #endregion

		 #region Methods and Functions

		 /// <summary>
		 /// Tests the concrete configuration type in the order DAIS, OPC, ADS, OPC UA and returns
		 /// the driver name plus two fields of the first match. Any other configuration type ends
		 /// in NotSupportedException.
		 /// </summary>
		 private static String[] GetServerAddress(PlcItemFactoryBase configuration)
		 {
			 if (configuration == null)
				 throw new ArgumentNullException("configuration");

			 //Dais
			 var daisConfiguration = configuration as PlcItemFactoryDais;
			 if (daisConfiguration != null)
				 return new string[]
					{
						PlcItemFactoryDriver.DAIS.ToString(),
						daisConfiguration.HostName,
						daisConfiguration.ServerName
					};

			 //Opc
			 var opcConfiguration = configuration as PlcItemFactoryOpc;
			 if (opcConfiguration != null)
				 return new string[]
					{
						PlcItemFactoryDriver.OPC.ToString(),
						opcConfiguration.HostName,
						opcConfiguration.ServerName
					};

			 //Ads
			 var adsConfiguration = configuration as PlcItemFactoryAds;
			 if (adsConfiguration != null)
				 return new string[]
					{
						PlcItemFactoryDriver.ADS.ToString(),
						adsConfiguration.AmsNetId,
						adsConfiguration.Port
					};

			 //OpcUA
			 var opcUAConfiguration = configuration as PlcItemFactoryOpcUA;
			 if (opcUAConfiguration != null)
				 return new string[]
					{
						PlcItemFactoryDriver.OPC_UA.ToString(),
						opcUAConfiguration.Url,
						opcUAConfiguration.Namespace
					};

			 throw new NotSupportedException("Unknown configuration");
		 }

		 /// <summary>
		 /// Handles three cases. A null, empty or "No" value leaves _ActivationContext null.
		 /// "UseAndCreateManifestFile" writes a manifest next to the assembly and uses that path.
		 /// Any other value uses the existing manifest under Path.Exe.
		 /// </summary>
		 private void CreateActivationContext(String activationContextType)
		 {
			 // ActivationContext might not be specified
			 if (string.IsNullOrEmpty(activationContextType))
				 return;

			 // use no activation context to avoid RegFreeCOM
			 if (activationContextType.Equals(PlcItemFactoryComActivationContext.No.ToString()))
				 return;

			 var manifestPath = System.IO.Path.Combine(Path.Exe, _ManifestFileName);

			 // create an activation context to avoid RegisterSurrogate
			 lock (_ManifestFileCreated)
			 { //Evtl. read-access only enough because this can be no concurrent execution of this method (assumption)
				 //use an manifest where the com dll is registered to the system
				 if (activationContextType.Equals(PlcItemFactoryComActivationContext.UseAndCreateManifestFile.ToString()))
					 manifestPath = CreateManifestFile();

				 _ActivationContext = new ActivationContext(manifestPath, false);
			 }
		 }

		 /// <summary>
		 /// Reacts only when the reported server array has the same length as _ServerAddress and
		 /// each element converts to an equal string. Callbacks for other servers are therefore
		 /// ignored; for example {"OPC","host","srv"} matches only a provider built from that
		 /// driver, host and server name.
		 /// </summary>
		 private void PifConnectionStateChanged(Object server, int state)
		 {
			 var address = server as Array;
			 if (address == null)
				 return;

			 if (address.Length != _ServerAddress.Length)
				 return;

			 for (int i = 0; i < address.Length; i++)
			 {
				 if (_ServerAddress[i] != Converters.ToString(address.GetValue(i)))
					 return;
			 }

			 // Only the codes 1 and 2 change the state; any other code leaves it as it is.
			 switch (state)
			 {
				 case 1:
					 //Disconnected
					 SetProviderState(ProviderState.Offline, "Disconnected");
					 break;
				 case 2:
					 //Connected
					 SetProviderState(ProviderState.Online, "Connected");
					 break;
				 default:
					 break;
			 }
		 }

		 /// <summary>
		 /// Returns early when the state is unchanged, so repeated callbacks raise no duplicate
		 /// events. The event args capture the old and new state before the field is updated. The
		 /// event fires before the connected items are notified, and the items are notified under
		 /// the collection lock.
		 /// </summary>
		 private void SetProviderState(ProviderState state, string reason)
		 {
			 if (_ProviderState == state)
				 return;

			 _Logger.WarnFormat("State of provider changed from {0} to {1}, Reason: {2}. Address={3}", _ProviderState, state, reason, String.Join(", ", _ServerAddress));

			 ProviderStateChangedEventArgs e = new ProviderStateChangedEventArgs(_ProviderState, state);

			 _ProviderState = state;

			 OnStateChanged(e);

			 lock (_ConnectedItems)
			 {
				 foreach (var item in _ConnectedItems)
				 {
					 var provideritem = item.ProviderItem as PlcItemFactoryItem;
					 if (provideritem != null)
						 provideritem.ProviderStateChanged(_ProviderState);
				 }
			 }
		 }

		 /// <summary>
		 /// The class constraint lets null stand for "no result". With a context, the action runs
		 /// on a Task and Wait blocks the caller, so an exception from the action surfaces as an
		 /// AggregateException instead of the original exception.
		 /// </summary>
		 internal static T CreatePlcObjectInMtaThread<T>(ActivationContext activationContext, Func<T> action) where T : class
		 {
			 if (activationContext == null)
				 return action();

			 T comObject = null;

			 // Create plc item factory in MTA in case executed in STA to avoid expensive places of Marshalling
			 Task.Factory.StartNew(() => { comObject = RegFreeCall(activationContext, action); }).Wait();

			 return comObject;
		 }

		 /// <summary>
		 /// Activates the context before the action and deactivates it in finally, so the context
		 /// is popped even when the action throws.
		 /// </summary>
		 internal static T RegFreeCall<T>(ActivationContext activationContext, Func<T> action)
		 {
			 if (activationContext == null)
				 return action();

			 activationContext.Activate();
			 try
			 {
				 return action();
			}
			 finally
			 {
				 activationContext.Deactivate();
			}
		 }

		 /// <summary>
		 /// Same as the generic overload, for delegates that return no result.
		 /// </summary>
		 internal static void RegFreeCall(ActivationContext activationContext, Action action)
		 {
			 if (activationContext == null)
			 {
				 action();
				 return;
			}

			 activationContext.Activate();
			 try
			 {
				 action();
			}
			 finally
			 {
				 activationContext.Deactivate();
			}
		 }

		 /// <summary>
		 /// Builds the address from the driver-specific server elements followed by the item id.
		 /// For example, Driver "ADS", AmsNetId "n", Port "p" and ItemId "x" give
		 /// {"ADS","n","p","x"}. On a missing element the out array is left partly filled, so
		 /// callers must check HasError before using it.
		 /// </summary>
		 private static ItemResult GetPifAddress(Item item, out string[] address)
		 {
			 if (item == null)
				 throw new ArgumentNullException("item");

			 address = null;

			 var baseAddress = item.Address;

			 // get Server
			 var server = baseAddress.Server ?? new Dictionary<Enum, string>();

			 string driver;
			 if (!server.TryGetValue(PlcItemFactoryServerAddress.Driver, out driver))
				 return new ItemResult(item, ResultCode.InvalidAddress, String.Format(CultureInfo.InvariantCulture, "No {0} defined", PlcItemFactoryServerAddress.Driver));

			 PlcItemFactoryServerAddress[] addressElements;
			 if (!_AddressDictionary.TryGetValue(driver, out addressElements))
				 return new ItemResult(item, ResultCode.UnknownDriver, String.Format(CultureInfo.InvariantCulture, "Driver {0} not supported", driver));

			 // The extra slot at the end holds the item id.
			 address = new string[addressElements.Length + 1];

			 //Get driver specific server address 
			 for (int i = 0; i < addressElements.Length; i++)
			 {
				 string element;
				 if (server.TryGetValue(addressElements[i], out element))
				 {
					 address[i] = element;
				}
				 else
					 return new ItemResult(item, ResultCode.InvalidAddress, String.Format(CultureInfo.InvariantCulture, "Missing {0}", addressElements[i]));
			}

			 //Append item Id to address
			 address[address.Length - 1] = baseAddress.ItemId;

			 return new ItemResult(item);
		 }

		 /// <summary>
		 /// Writes the manifest under the same lock on every call, overwriting any existing file,
		 /// and returns its path. The DLL path written into it depends on the OS major version:
		 /// below 5 it is the absolute path next to the assembly with every backslash doubled, at
		 /// exactly 5 it is a relative path with a doubled separator, and otherwise it is the bare
		 /// file name.
		 /// </summary>
		 private static String CreateManifestFile()
		 {
			 string manifestPath;

			 lock (_ManifestFileCreated)
			 {
				 Assembly assembly = Assembly.GetExecutingAssembly();

				 // Workaround because of Error in regmful.dll (use \\ instead of \ for path)
				 manifestPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assembly.Location), _ManifestFileName);

				 String versionPlcFactoryComDllPath = "PlcItemFactoryCOM.dll";
				 //Windows 9x or NT
				 if (Environment.OSVersion.Version.Major < 5)
				 {
					 versionPlcFactoryComDllPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assembly.Location), "PlcItemFactoryCOM.dll");
					 versionPlcFactoryComDllPath = versionPlcFactoryComDllPath.Replace("\\", "\\\\");
			}
				 //Windows 2000
				 else if (Environment.OSVersion.Version.Major == 5)
				 {
					 versionPlcFactoryComDllPath = ".\\\\PlcItemFactoryCOM.dll";
			}

				 String manifestText =
					"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"+
		"<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\">\r\n"+ 
		"  <!-- Reg-Free activation of PlcItemFactory -->\r\n"+ 
		"  <file name=\"" + versionPlcFactoryComDllPath + "\">\r\n" +
		"    <typelib tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" version=\"1.0\" helpdir=\"\" resourceid=\"0\" flags=\"HASDISKIMAGE\" />\r\n" +
		"    <comClass clsid=\"{6d90f012-b0de-4666-af1c-c7fe179764ed}\" threadingModel=\"Both\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" progid=\"PlcItemFactoryCom.Description.1\" description=\"Description Class\" />\r\n"+
		"    <comClass clsid=\"{ca86f586-e1d5-452f-8ea9-767ac894dcaa}\" threadingModel=\"Both\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" progid=\"PlcItemFactoryCom.PlcItem.1\" description=\"PlcItem Class\" />\r\n" +
		"    <comClass clsid=\"{7fc9695d-bd44-4ceb-87fc-f6d4acd9b517}\" threadingModel=\"Both\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" progid=\"PlcItemFactoryCom.Factory.1\" description=\"Factory Class\" />\r\n" +
		"    <comClass clsid=\"{cd0df0e5-dda2-4d8b-b152-b344d516286c}\" threadingModel=\"Both\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" progid=\"PlcItemFactoryCom.PlcItemException.1\" description=\"PlcItemException Class\" />\r\n" +
		"    <comClass clsid=\"{6ac1e92c-bbbb-4999-9846-67b0f84434ee}\" threadingModel=\"Both\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" progid=\"PlcItemFactoryCom.LogoutObserver.1\" description=\"LogoutObserver Class\" />\r\n" +
		"    <comClass clsid=\"{8396816e-e37b-4e27-9806-2dcf838283ec}\" threadingModel=\"Both\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\" progid=\"PlcItemFactoryCom.FactoryConfiguratio.1\" description=\"FactoryConfiguration Class\" />\r\n"+
		"  </file>\r\n" +
		"  <comInterfaceExternalProxyStub name=\"IDescription\" iid=\"{9EDC5AB0-8F70-4BF6-BF65-B6DC8A350A6D}\" proxyStubClsid32=\"{00020424-0000-0000-C000-000000000046}\" baseInterface=\"{00000000-0000-0000-C000-000000000046}\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\"/>\r\n" +
		"  <comInterfaceExternalProxyStub name=\"IPlcItem\" iid=\"{B7F32514-08D7-401C-8E22-39948612A2B1}\" proxyStubClsid32=\"{00020424-0000-0000-C000-000000000046}\" baseInterface=\"{00000000-0000-0000-C000-000000000046}\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\"/>\r\n" +
		"  <comInterfaceExternalProxyStub name=\"IFactoryConfiguration\" iid=\"{152B8F4B-95FA-4653-9206-C1BD9769EF94}\" proxyStubClsid32=\"{00020424-0000-0000-C000-000000000046}\" baseInterface=\"{00000000-0000-0000-C000-000000000046}\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\"/>\r\n" +
		"  <comInterfaceExternalProxyStub name=\"IFactory\" iid=\"{B555F86C-D884-45DB-9668-9CF809121727}\" proxyStubClsid32=\"{00020424-0000-0000-C000-000000000046}\" baseInterface=\"{00000000-0000-0000-C000-000000000046}\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\"/>\r\n" +
		"  <comInterfaceExternalProxyStub name=\"IPlcItemException\" iid=\"{9CEF841F-6F80-4D2A-B274-EF2F9CB632FA}\" proxyStubClsid32=\"{00020424-0000-0000-C000-000000000046}\" baseInterface=\"{00000000-0000-0000-C000-000000000046}\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\"/>\r\n" +
		"  <comInterfaceExternalProxyStub name=\"ILogoutObserver\" iid=\"{C5C42327-A671-4F0C-B58A-C426083F4265}\" proxyStubClsid32=\"{00020424-0000-0000-C000-000000000046}\" baseInterface=\"{00000000-0000-0000-C000-000000000046}\" tlbid=\"{27b42aff-cf72-4ca9-85f4-b52d0e7ea319}\"/>\r\n" +
		"</assembly>";
				 File.WriteAllText(manifestPath, manifestText, Encoding.Default);

				_ManifestFileCreated = true;
			}

			 return manifestPath;
		 }

		 /// <summary>
		 /// Joins the number, text, source and line of the COM exception into one message, calling
		 /// the getters inside the activation context.
		 /// </summary>
		 internal static String PifException2Text(ActivationContext activationContext, PlcItemFactoryComLib.PlcItemException exception)
		 {
			 return RegFreeCall(activationContext, () => string.Format(CultureInfo.InvariantCulture,
														"Error PlcItemFactory Number:{0} Text:{1} Source:{2} Line:{3}",
														exception.getNumber(), exception.getText(), exception.getSource(), exception.getLine()));
		 }

		 /// <summary>
		 /// Does nothing when no provider item is attached. Otherwise it detaches the provider item
		 /// before disposing it, so the item never references a disposed object.
		 /// </summary>
		 private static void DetachAndDisposeProviderItem(Item item)
		 {
			 if (item == null)
				 throw new ArgumentNullException("item");

			 var provideritem = item.ProviderItem;

			 if (provideritem == null)
				 return;

			 DetachProviderItem(item, item.ProviderItem);

			 provideritem.Dispose();
		 }
		 #endregion

		 #region Initialization

		 /// <summary>
		 /// Always throws: ArgumentNullException for null, NotSupportedException otherwise, so this
		 /// provider can only be set up through its constructor.
		 /// </summary>
		 internal protected override sealed void Initialize(IDictionary<String, String> parameters)
		 {
			 if (parameters == null)
				 throw new ArgumentNullException("parameters");

			 throw new NotSupportedException("Initialization by parameters is not supported");
		 }
		 #endregion

		 /// <summary>
		 /// Always throws: ArgumentNullException for a null entryNode, NotSupportedException
		 /// otherwise.
		 /// </summary>
		 public override IItemBrowser CreateBrowser(string entryNode = null)
		 {
			 if (entryNode == null) throw new ArgumentNullException("entryNode");
			 throw new NotSupportedException("Browsing is not supported");
		 }

		 #region Public Properties

		 public override String HostName
		 {
			get
			{
				if (String.CompareOrdinal(_ServerAddress[0], PlcItemFactoryDriver.ADS.ToString()) == 0)
					throw new InvalidOperationException("Unknown hostname for ADS provider");

				if (String.CompareOrdinal(_ServerAddress[0], PlcItemFactoryDriver.OPC_UA.ToString()) == 0)
					return new System.Uri(_ServerAddress[1]).Host;

				return _ServerAddress[1];
			}
		 }
		 #endregion

		 #region Methods and Functions

		 /// <summary>
		 /// Fills results with one slot per input item. Descriptions, pifItems and
		 /// itemDescriptionIndex grow together only for items that got an address and both COM
		 /// objects, and itemDescriptionIndex[k] is the input index of pifItems[k]. Example: for
		 /// items A, B, C where B has no driver, results[1] holds the error, pifItems is {a,c} and
		 /// the index is {0,2}.
		 /// </summary>
		 [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		 private void OrderDescriptionsAndItems(List<PlcItemFactoryComLib.Description> descriptions, List<PlcItemFactoryComLib.PlcItem> pifItems, ItemResult[] results, Item[] items, List<Int32> itemDescriptionIndex)
		 {
			 for (int i = 0; i < items.Length; i++)
			 {
				 string[] pifAddress;

				 try
				 {
					 results[i] = GetPifAddress(items[i], out pifAddress);
					 // Items whose address failed keep that result and are left out of the batch.
					 if (results[i].HasError)
						 continue;

					 //create item description
					 var description = CreatePlcObjectInMtaThread<PlcItemFactoryComLib.Description>(_ActivationContext, () => new PlcItemFactoryComLib.DescriptionClass());
					 // Copies the loop variable and the address into locals so the lambda captures
					 // fixed values.
					 int index = i;
					 string[] address = pifAddress;
					 RegFreeCall(_ActivationContext, () =>
								{
									description.updateRate = items[index].UpdateRateInMilliseconds;
									description.initialActiveState = items[index].AutoUpdate;
									description.address = address;
								});

					 var pifItem = CreatePlcObjectInMtaThread<PlcItemFactoryComLib.PlcItem>(_ActivationContext, () => new PlcItemFactoryComLib.PlcItemClass());

					 PlcItemFactoryItem providerItem = null;
					 // If constructing or attaching the provider item fails, the provider item is
					 // disposed and the exception rethrown. Only a COMException is turned into a
					 // per-item result below; other exceptions reach InternalConnect's outer
					 // catch.
					 try
					 {
						 providerItem = new PlcItemFactoryItem(items[i], pifItem, _ActivationContext);

						 AttachProviderItem(items[i], providerItem);
					}
					 catch
					 {
						 if (providerItem != null)
							 providerItem.Dispose();
						 throw;
					}

					 // The lists are extended only after the attach has succeeded, so all three
					 // stay aligned and every recorded index has an attached provider item.
					 RegFreeCall(_ActivationContext, () =>
								{
									pifItems.Add(pifItem);
									descriptions.Add(description);
								});
					 itemDescriptionIndex.Add(i); //Store referenced descriptions
				}
				 catch (COMException e)
				 {
					 _Logger.Error(null, e);

					 results[i] = new ItemResult(items[i], ResultCode.UnknownFailure, e.Message);
				}
			}
		 }
		 #endregion

		 #region Connect

		 internal protected override ItemResults Connect(Item[] items)
		 {
			 return InternalConnect(items);
		 }

		 /// <summary>
		 /// Runs in three steps: build the batch, make one groupInitPlcItems call, then map the
		 /// per-item exceptions back through itemDescriptionIndex. Items without an error are added
		 /// to _ConnectedItems and told they are Online. The results hold one entry per input item,
		 /// in input order.
		 /// </summary>
		 internal ItemResults InternalConnect(Item[] items)
		 {
			 if (items == null)
				 throw new ArgumentNullException("items");

			 try
			 {
				 var results = new ItemResult[items.Length];
				 var descriptions = new List<PlcItemFactoryComLib.Description>(items.Length);
				 var pifItems = new List<PlcItemFactoryComLib.PlcItem>(items.Length);
				 var itemDescriptionIndex = new List<Int32>(items.Length);

				 OrderDescriptionsAndItems(descriptions, pifItems, results, items, itemDescriptionIndex);

				 var pifDescriptionsArray = descriptions.ToArray();
				 var pifItemsArray = pifItems.ToArray();
				 object exceptions = null;
				 try
				 {
					 RegFreeCall(_ActivationContext, () => _Pif.groupInitPlcItems(pifDescriptionsArray, pifItemsArray, out exceptions));
				}
				 catch (Exception e)
				 {
					 _Logger.Error(null, e);
					 
					 // If the batch call throws, every item that reached the batch loses its
					 // provider item and gets UnknownFailure with the full exception text. Items
					 // rejected earlier keep their earlier results.
					 foreach (var i in itemDescriptionIndex)
					 {
						 DetachAndDisposeProviderItem(items[i]);

						 results[i] = new ItemResult(items[i], ResultCode.UnknownFailure, e.ToString());
					}
					 return new ItemResults(results);
				}

				 //Exceptions
				 Array exceptionsArray = null;
				 if (exceptions != null)
					 exceptionsArray = (Array)exceptions;

				 // The enumerator advances in step with position i in pifItems and in the
				 // exceptions array.
				 var itemDescriptionIndexEnumerator = itemDescriptionIndex.GetEnumerator();

				 for (int i = 0; i < pifItems.Count; i++)
				 {
					 if (!itemDescriptionIndexEnumerator.MoveNext())
						 break;

					 // A non-null entry at position i means the item at that batch position
					 // failed.
					 if (exceptionsArray != null && exceptionsArray.GetValue(i) != null)
					 {
						 var exception = RegFreeCall(_ActivationContext, () => (PlcItemFactoryComLib.PlcItemException)exceptionsArray.GetValue(i));

						 results[itemDescriptionIndexEnumerator.Current] = new ItemResult(items[itemDescriptionIndexEnumerator.Current], ResultCode.UnknownFailure, PifException2Text(_ActivationContext, exception));
										
						 // Failed items are detached so later calls find no provider item for
						 // them.
						 DetachAndDisposeProviderItem(items[itemDescriptionIndexEnumerator.Current]);
				}
					 else
					{
						 //not really necessary to have this, but might be helpful for diagnostic purposes
						 lock (_ConnectedItems)
						 {
							 _ConnectedItems.Add(items[itemDescriptionIndexEnumerator.Current]);

							 // Initiate state refresh, make them Online
							 var provideritem = items[itemDescriptionIndexEnumerator.Current].ProviderItem as PlcItemFactoryItem;
							 if (provideritem != null)
								 provideritem.ProviderStateChanged(ProviderState.Online);
						}
				}
			}
				 return new ItemResults(results);
		}
			catch (Exception e)
			{
				// An unexpected exception detaches and disposes the provider items of every input
				// item before the exception is rethrown.
				foreach (var i in items)
					 DetachAndDisposeProviderItem(i);

				 _Logger.Error(null, e);
				 throw;
		}
		}

		 #endregion

		 #region Disconnect

		 /// <summary>
		 /// Items without a PlcItemFactoryItem or without a COM item get UnknownFailure and are
		 /// left out of the batch. The rest go into one groupRemovePlcItems call, and
		 /// validatedItemIndex maps each batch position to its input index as in Connect.
		 /// </summary>
		 internal protected override ItemResults Disconnect(Item[] items)
		 {
			 try
			 {
				 if (items == null)
					 throw new ArgumentNullException("items");

				 var pifItems = new List<PlcItemFactoryComLib.PlcItem>(items.Length);
				 List<Int32> validatedItemIndex = new List<Int32>(items.Length);
				 ItemResult[] itemResult = new ItemResult[items.Length];

				 for (int i = 0; i < items.Length; i++)
				{
					 var item = ProviderBase.GetProviderItem(items[i]) as PlcItemFactoryItem;
					 if (item != null)
					{
						 var pifItem = item.GetPifItem();
						 if (pifItem != null)
						 {
							 RegFreeCall(_ActivationContext, () => pifItems.Add(pifItem));
							 validatedItemIndex.Add(i);
						 }
						 else
							 itemResult[i] = new ItemResult(items[i], ResultCode.UnknownFailure, "No PlcItemFactoryComLib.PlcItem item available");
				}
					 else
						 itemResult[i] = new ItemResult(items[i], ResultCode.UnknownFailure, "No provider item available");
				}
				 //Exceptions
				 object exceptions = null;
				 RegFreeCall(_ActivationContext, () => _Pif.groupRemovePlcItems(pifItems.ToArray(), out exceptions));

				 Array exceptionsArray = null;
				 if (exceptions != null)
					 exceptionsArray = (Array)exceptions;

				 var validatedItemIndexEnumerator = validatedItemIndex.GetEnumerator();

				 for (int i = 0; i < pifItems.Count; i++)
				{
					 // The return value is not checked because validatedItemIndex and pifItems
					 // always have the same count.
					 validatedItemIndexEnumerator.MoveNext();
					 try
				{
						 // The provider item is detached, disposed and removed from
						 // _ConnectedItems before the factory's result is examined, so the item is
						 // released even when the factory reported an error for it.
						 var provideritem = ProviderBase.GetProviderItem(items[validatedItemIndexEnumerator.Current]) as PlcItemFactoryItem;
						 //not really necessary to have this, but might be helpful for diagnostic purposes
						 if (provideritem != null)
					{
							 DetachAndDisposeProviderItem(items[validatedItemIndexEnumerator.Current]);

							 lock (_ConnectedItems)
							 {
								 _ConnectedItems.Remove(items[validatedItemIndexEnumerator.Current]);
							}
					}
 
						 if (exceptionsArray != null && exceptionsArray.GetValue(i) != null)
						 {
							 var exception = RegFreeCall(_ActivationContext, () => (PlcItemFactoryComLib.PlcItemException)exceptionsArray.GetValue(i));

						itemResult[validatedItemIndexEnumerator.Current] = new ItemResult(items[validatedItemIndexEnumerator.Current], ResultCode.ProviderError, PifException2Text(_ActivationContext, exception));
						}
						 else
						itemResult[validatedItemIndexEnumerator.Current] = new ItemResult(items[validatedItemIndexEnumerator.Current]);
				}
					 catch (Exception e)
				{
						 // An exception while cleaning up one item only affects that item's
						 // result.
						 itemResult[validatedItemIndexEnumerator.Current] = new ItemResult(items[validatedItemIndexEnumerator.Current], ResultCode.UnknownFailure, e.ToString());
				}
			}
				 return new ItemResults(itemResult);
		}
			catch (Exception e)
		{
				_Logger.Error(null, e);
				throw;
			}
		}

		 #endregion

		 #region Read

		 /// <summary>
		 /// Every item must already have a PlcItemFactoryItem attached; otherwise the cast in the
		 /// first block throws and the whole call is logged and rethrown. Values come in two steps:
		 /// groupRead on the factory for the batch, then groupRead on each COM item without an
		 /// exception to fetch its value.
		 /// </summary>
		 protected internal override ItemValueResults Read(Item[] items)
		 {
			 try
		 {
				 if (items == null)
					 throw new ArgumentNullException("items");

				 PlcItemFactoryComLib.PlcItem[] pifItems = new PlcItemFactoryComLib.PlcItem[items.Length];
				 object exceptions = null;
				 RegFreeCall(_ActivationContext, () =>
							{
								for (int i = 0; i < items.Length; i++)
								{
									pifItems[i] = ((PlcItemFactoryItem)ProviderBase.GetProviderItem(items[i])).GetPifItem();
								}
								_Pif.groupRead(pifItems, out exceptions);
							});

				 Array exceptionsArray = null;
				 if (exceptions != null)
					 exceptionsArray = (Array)exceptions;

				 ItemValueResult[] result = new ItemValueResult[pifItems.Length];
				 for (int i = 0; i < pifItems.Length; i++)
			{
					 try
			{
							 if (exceptionsArray != null && exceptionsArray.GetValue(i) != null)
							 {
								 var exception = RegFreeCall(_ActivationContext, () => (PlcItemFactoryComLib.PlcItemException)exceptionsArray.GetValue(i));

								// A failed item gets a null value with Bad quality.
								result[i] = new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(items[i], ResultCode.ProviderError, PifException2Text(_ActivationContext, exception)));
				}
							 else
							{
								// Copied so the lambda captures this iteration's index.
								int functionI = i;
								result[i] = RegFreeCall(_ActivationContext, () => new ItemValueResult(pifItems[functionI].groupRead(), DataQuality.Good, null, new ItemResult(items[functionI])));

								if (_Logger.IsDebugEnabled)
									_Logger.DebugFormat("Read Item with Address {0} - Value {1}", items[i].Address, result[i].Value);
							}
						}
					 catch (Exception e)
				 {
							 result[i] = new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(items[i], ResultCode.UnknownFailure, e.ToString()));
				 }
				 }
				 return new ItemValueResults(result);
			}
			 catch (Exception e)
			{
				 _Logger.Error(null, e);
				 throw;
			}
			}

		 #endregion

		 #region Write

		 /// <summary>
		 /// Each value is staged on its COM item with groupWrite before the factory's groupWrite
		 /// sends the batch. values must hold at least as many entries as items, and every item
		 /// needs an attached PlcItemFactoryItem, or the whole call throws.
		 /// </summary>
		 protected internal override ItemResults Write(Item[] items, Object[] values)
		 {
			 try
		 {
				 if (items == null)
					 throw new ArgumentNullException("items");

				 if (values == null)
					 throw new ArgumentNullException("values");

				 PlcItemFactoryComLib.PlcItem[] pifItems = new PlcItemFactoryComLib.PlcItem[items.Length];
				 object exceptions = null;
				 RegFreeCall(_ActivationContext, () =>
							{
								for (int i = 0; i < items.Length; i++)
								 {
									pifItems[i] = ((PlcItemFactoryItem)ProviderBase.GetProviderItem(items[i])).GetPifItem();
									pifItems[i].groupWrite(values[i]);
									 if (_Logger.IsDebugEnabled)
											_Logger.DebugFormat("Write Item with Address {0} Value {1}", items[i].Address, values[i]);
								}
								_Pif.groupWrite(pifItems, out exceptions);
							});

				 Array exceptionsArray = null;
				 if (exceptions != null)
					 exceptionsArray = (Array)exceptions;

				 ItemResult[] results = new ItemResult[pifItems.Length];
				 for (int i = 0; i < pifItems.Length; i++)
				{
					 try
						{
							 if (exceptionsArray != null && exceptionsArray.GetValue(i) != null)
							 {
								 var exception = RegFreeCall(_ActivationContext, () => (PlcItemFactoryComLib.PlcItemException)exceptionsArray.GetValue(i));

								 results[i] = new ItemResult(items[i], ResultCode.ProviderError, PifException2Text(_ActivationContext, exception));
				}
							else
						results[i] = new ItemResult(items[i]);
				}
					 catch (Exception e)
				{
							 results[i] = new ItemResult(items[i], ResultCode.UnknownFailure, e.ToString());
				}
			}
				 return new ItemResults(results);
			}
			 catch (Exception e)
			{
				 _Logger.Error(null, e);
				 throw;
			}
			}

		 #endregion

		 #region CahangeAutoUpdate

		 /// <summary>
		 /// Splits the items by autoUpdate[i] and makes up to two groupSetItemActiveState calls,
		 /// first for the true group and then for the false group. Each exceptions array is indexed
		 /// by position within its group and mapped back through that group's index collection.
		 /// Example: autoUpdate {true,false,true} gives active {0,2} and inactive {1}, so an
		 /// exception at active position 1 marks items[2]. Results start as success and are
		 /// overwritten only on error, and an empty group makes no call.
		 /// </summary>
		 protected internal override ItemResults ChangeAutoUpdate(Item[] items, bool[] autoUpdate)
		 {
			 try
			 {
				 if (items == null)
					 throw new ArgumentNullException("items");

				 if (autoUpdate == null)
					 throw new ArgumentNullException("autoUpdate");

				 var activeItems = new Collection<PlcItemFactoryComLib.PlcItem>();
				 var activeItemsIndex = new Collection<Int32>();
				 var inactiveItems = new Collection<PlcItemFactoryComLib.PlcItem>();
				 var inactiveItemsIndex = new Collection<Int32>();
				 var results = new ItemResult[items.Length];

				 RegFreeCall(_ActivationContext, () =>
							{
								for (int i = 0; i < items.Length; i++)
							{
									results[i] = new ItemResult(items[i]);

									if (autoUpdate[i])
						{
										activeItems.Add(((PlcItemFactoryItem)ProviderBase.GetProviderItem(items[i])).GetPifItem());
										activeItemsIndex.Add(i);
						}
									else
						{
										inactiveItems.Add(((PlcItemFactoryItem)ProviderBase.GetProviderItem(items[i])).GetPifItem());
										inactiveItemsIndex.Add(i);
						}

							}
							});
				 object exceptions = null;
				 if (activeItems.Count > 0)
				 {
					 RegFreeCall(_ActivationContext, () => _Pif.groupSetItemActiveState(true, activeItems.ToArray(), out exceptions));

					 if (exceptions != null)
					 {
						 var exceptionsArray = (Array)exceptions;
						 for (int i = 0; i < activeItemsIndex.Count; i++)
						 {
							 try
							 {
								 if (exceptionsArray.GetValue(i) != null)
								 {
									 // Copied so the lambda captures this iteration's index.
									 var delegateItem = i;
									 var exception = RegFreeCall(_ActivationContext, () => (PlcItemFactoryComLib.PlcItemException)exceptionsArray.GetValue(delegateItem));

									 results[activeItemsIndex[i]] = new ItemResult(items[activeItemsIndex[i]], ResultCode.ProviderError, PifException2Text(_ActivationContext, exception));
								 }
							 }
							 catch (Exception e)
							 {
								 results[activeItemsIndex[i]] = new ItemResult(items[activeItemsIndex[i]], ResultCode.UnknownFailure, e.ToString());

								 _Logger.Error(null, e);
							 }
							}
							}
						 }
				 // Cleared so the second call's result cannot be mixed up with the first call's
				 // array.
				 exceptions = null;
				 if (inactiveItems.Count > 0)
						 {
					 RegFreeCall(_ActivationContext, () => _Pif.groupSetItemActiveState(false, inactiveItems.ToArray(), out exceptions));

					 if (exceptions != null)
							 {
						 var exceptionsArray = (Array)exceptions;
						 for (int i = 0; i < inactiveItemsIndex.Count; i++)
							{
							 try
							{
								 if (exceptionsArray.GetValue(i) != null)
						{
									 var delegateItem = i;
									 var exception = RegFreeCall(_ActivationContext, () => (PlcItemFactoryComLib.PlcItemException)exceptionsArray.GetValue(delegateItem));

									 results[inactiveItemsIndex[i]] = new ItemResult(items[inactiveItemsIndex[i]], ResultCode.ProviderError, PifException2Text(_ActivationContext, exception));
								 }
							}
							 catch (Exception e)
							{
								 _Logger.Error(null, e);
								 results[inactiveItemsIndex[i]] = new ItemResult(items[inactiveItemsIndex[i]], ResultCode.UnknownFailure, e.ToString());
							}
						}
					}
						 }
				 return new ItemResults(results);
				}
			 catch (Exception e)
			{
				 _Logger.Error(null, e);
				 throw;
				}
			}

		 #endregion

		 #region Disposing

		 /// <summary>
		 /// Disconnects and disposes the tracked items, shuts down the factory and releases its COM
		 /// object inside the context, and disposes the activation context last because the earlier
		 /// steps still need it. Exceptions are logged and not rethrown, so a failure in an early
		 /// step skips the steps after it. The disposing flag only appears in the debug message.
		 /// </summary>
		 protected override void Dispose(bool disposing)
		 {
			 if (_Logger.IsDebugEnabled)
				 _Logger.DebugFormat("Disposing Items-Provider PlItemFactory - disposing flag is {0}", disposing);

			 try
			{
			{ //block dispesing of items
				 // Takes a copy under the lock so that Disconnect, which locks _ConnectedItems to
				 // remove entries, does not change the collection while it is being walked.
				 Item[] connectedItems = null;
				 lock (_ConnectedItems)
	{
					 if (_ConnectedItems.Count > 0)
						 connectedItems = _ConnectedItems.ToArray();
						 }

				 if (connectedItems != null)
				{
					 //ignore result of disconnect, we need to free resources
					 Disconnect(connectedItems);

					 foreach (var i in connectedItems)
						 i.Dispose();
						 }
				}

				 // Release COM-Objects
				 if (_Pif != null)
				{
					 RegFreeCall(_ActivationContext, () => _Pif.ShutdownPlcItem());

					 // ReleaseComObject is called only when _Pif is a runtime callable wrapper.
					 if (Marshal.IsComObject(_Pif))
						 RegFreeCall(_ActivationContext, () => Marshal.ReleaseComObject(_Pif)); //needs threadaffinity
					}
				 if (_ActivationContext != null)
					{
					 _ActivationContext.Dispose();
					 _ActivationContext = null;
					}
			}
			 catch (Exception e)
			{
				 _Logger.Error(null, e);
			}
			}

		 #endregion

		 #region Properties

		 /// <summary>
		 /// Returns the last value set by SetProviderState; the per-item Online notifications in
		 /// Connect do not change it.
		 /// </summary>
		 protected internal override ProviderState State
		 {
			 get
			 {
				 return (_ProviderState);
			}
		 }
		 #endregion
	 }
}
