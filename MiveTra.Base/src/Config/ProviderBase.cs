namespace MiveTra.Base.Config
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Security.Cryptography;
	using System.Text;
	using System.Threading;
	using System.Xml;
	using System.Xml.XPath;
	using Logging;
	using Xml;

	/// <summary>
	/// Base class fo configuration providers.
	/// </summary>
	public abstract class ProviderBase
	{
		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ProviderBase));
		/// <summary>
		/// Cache files are kept per Windows user and per application title.
		/// </summary>
		private readonly string _ConfigCacheFolder = System.IO.Path.Combine(MiveTra.Base.Path.SettingsWindowsUser, "ConfigCache", ApplicationName.Title);

		/// <summary>
		///		 Initializes a new instance of the <see cref="ProviderBase"/> class.
		/// </summary>
		/// <param name="additionalElements">Elements contained in the <see cref="ProviderConfig"/>.</param>
		/// <exception cref="FileNotFoundException">Missing Xslt Assembly.</exception>
		[SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom", Justification = "Assembly.LoadFrom brauche ich, damit ich von einer ungeladenen Assembly an die XSLT ran komme")]
		protected ProviderBase(IEnumerable<XmlElement> additionalElements)
		{
			if (additionalElements != null)
			{
				// Only the first element named "XsltTranform" is used, spelled as written here.
				XmlElement xsltNode = additionalElements.FirstOrDefault(p => p.NodeType == XmlNodeType.Element && p.LocalName == "XsltTranform");
				if (xsltNode != null)
				{
					const string ASSEMBLY_ATTRIBUTE_NAME = "assembly";
					const string FILE_ATTRIBUTE_NAME = "file";

					string fileName = xsltNode.GetAttribute(FILE_ATTRIBUTE_NAME);
					// GetAttribute returns an empty string, never null, for a missing attribute,
					// so this assignment and the assembly lookup below always run when the element
					// exists.
					if (fileName != null)
					{
						XsltFileName = fileName;
					}

					string assemblyName = xsltNode.GetAttribute(ASSEMBLY_ATTRIBUTE_NAME);
					if (assemblyName != null)
					{
						Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
						// An assembly already loaded in the AppDomain is reused by its file name,
						// ignoring case, before any load from disk.
						XsltAssembly = loadedAssemblies.FirstOrDefault(assembly => assembly.ManifestModule.Name.Equals(assemblyName, StringComparison.OrdinalIgnoreCase));
						if (XsltAssembly == null)
						{
							// A relative name is resolved against the process's current directory.
							string fullPath = System.IO.Path.GetFullPath(assemblyName);
							if (File.Exists(fullPath))
							{
								XsltAssembly = Assembly.LoadFrom(fullPath);
							}
							else
							{
								throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find assembly {0}", assemblyName), assemblyName);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolve reference to providers general transformation scheme located in assemblies.
		/// </summary>
		/// <param name="xsltContent">The xslt content.</param>
		[SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom", Justification = "Assembly.LoadFrom brauche ich, damit ich von einer ungeladenen Assembly an die XSLT ran komme")]
		protected internal ProviderBase(string xsltContent)
		{
			XsltContent = xsltContent;
		}

		/// <summary>
		/// Gets the config cache folder.
		/// </summary>
		/// <value>The config cache folder.</value>
		protected internal string ConfigCacheFolder
		{
			get { return _ConfigCacheFolder; }
		}

		/// <summary>
		/// Reads the configuration in advance.
		/// </summary>
		public abstract void PreRead();

		/// <summary>
		///		 Gets the XML.
		/// </summary>
		/// <param name="path">The path.</param>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
		public abstract XmlDocument GetXml(string path);

		/// <summary>
		/// Gets or sets the name of the XSLT file.
		/// </summary>
		/// <value>The name of the XSLT file.</value>
		public string XsltFileName { get; set; }

		/// <summary>
		/// Gets or sets the XSLT assembly, where XSLT Stylesheet is contained in.
		/// </summary>
		/// <value>The XSLT assembly.</value>
		public Assembly XsltAssembly { get; set; }

		/// <summary>
		/// Gets or sets the XSLT content.
		/// </summary>
		/// <value>The XSLT content.</value>
		protected internal string XsltContent { get; private set; }

		/// <summary>
		/// Loads the before XSLT from cache.
		/// </summary>
		/// <param name="beforeXsltFile">File of the before XSLT.</param>
		/// <param name="afterXsltFile">File of the after XSLT.</param>
		/// <param name="configFileName">Name of the config file.</param>
		/// <param name="additionalDependency">An optional <see cref="Assembly"/> to check against (to reduce the refreshments).</param>
		/// <returns>The cache file, if cache can be recognized to be up to date, otherwise <c>null</c>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
		protected internal XmlDocument LoadBeforeXsltFromCache(string beforeXsltFile, string afterXsltFile, string configFileName, Assembly additionalDependency) {
			DateTime? lastWriteTimeUtcBase = null;
			DateTime? creationTimeUtcBase = null;

			if (File.Exists(beforeXsltFile)) {
				lastWriteTimeUtcBase = File.GetLastWriteTimeUtc(beforeXsltFile);
				creationTimeUtcBase = File.GetCreationTimeUtc(beforeXsltFile);
			}

			DateTime configFileLastWriteTime = File.GetLastWriteTimeUtc(configFileName);
			// The before-XSLT cache file carries the config file's write time as its own write
			// time, set in SaveResultAsCacheFile; equal times mean the cache matches the config.
			bool isFileUpToDateToConfig = lastWriteTimeUtcBase.HasValue && lastWriteTimeUtcBase.Value == configFileLastWriteTime;
			if (creationTimeUtcBase.HasValue && isFileUpToDateToConfig) {
				if (additionalDependency != null) {
					// The creation time of the cache file stores the dependency assembly's write
					// time, so a rebuilt assembly invalidates the cache.
					DateTime? additionalDependencyLastWriteTime = File.GetLastWriteTimeUtc(additionalDependency.Location);
					isFileUpToDateToConfig = additionalDependencyLastWriteTime == creationTimeUtcBase.GetValueOrDefault();
				}
			}

			if (isFileUpToDateToConfig && ConfigFileNotModifiedSinceLastRead(configFileName, beforeXsltFile)) {
				try {
					XmlDocument loadDoc = new XmlDocument();
					// No resolver, so loading the cache never fetches external DTDs or entities.
					loadDoc.XmlResolver = null;
					loadDoc.Load(beforeXsltFile);
					return loadDoc;
				} catch (XmlException xmlEx) {
					if (_Logger.IsWarnEnabled) {
						_Logger.Warn("Couldn't load config cache file " + beforeXsltFile, xmlEx);
					}
				}
			}

			// Es existiert kein gueltiges Cache-File, darum evtl. vorhandenes Cache-File entfernen
			if (File.Exists(afterXsltFile)) {
				File.Delete(afterXsltFile);
			}

			return null;
		}

		/// <summary>
		/// Configs the file not modified since last read.
		/// </summary>
		/// <param name="configFileName">Name of the config file.</param>
		/// <param name="beforeXsltFile">File of the before XSLT.</param>
		/// <returns>Always <c>true</c> because subclasses can override this behavior.</returns>
		internal virtual bool ConfigFileNotModifiedSinceLastRead(string configFileName, string beforeXsltFile) {
			// Subclasses can add checks; the timestamp comparison above decides when this returns
			// true.
			return true;
		}

		/// <summary>
		/// Loads the after cached XSLT.
		/// </summary>
		/// <param name="afterXsltFileName">Name of the after XSLT file.</param>
		/// <returns>The cahed <see cref="XmlDocument"/>, which was tranformed via xslt.</returns>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
		protected internal XmlDocument LoadAfterXsltFromCache(string afterXsltFileName) {
			DateTime? lastWriteTimeUtcAfter = null;
			if (File.Exists(afterXsltFileName)) {
				lastWriteTimeUtcAfter = File.GetLastWriteTimeUtc(afterXsltFileName);
			}

			// The after-XSLT cache is valid only if its write time equals the stylesheet
			// assembly's write time; without an assembly it is never used.
			bool isFileUpToDateToXslt = lastWriteTimeUtcAfter.HasValue && (XsltAssembly != null) && lastWriteTimeUtcAfter.Value == File.GetLastWriteTimeUtc(XsltAssembly.Location);
			if (XsltAssembly != null) {
				if (isFileUpToDateToXslt) {
					try {
						XmlDocument loadDoc = new XmlDocument();
						loadDoc.XmlResolver = null;
						loadDoc.Load(afterXsltFileName);
						return loadDoc;
					} catch (XmlException xmlEx) {
						if (_Logger.IsWarnEnabled) {
							_Logger.Warn("Couldn't load config cache file " + afterXsltFileName, xmlEx);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Will be called when the result of the ProviderBase should be cached, so next time no processing in provider is done, it's cached.
		/// </summary>
		/// <param name="cachedFileName">Name of the cache file.</param>
		/// <param name="configFileName">Name of the config file, which is processed by the provider.</param>
		/// <param name="doc">Document to be saved.</param>
		/// <param name="afterXsltProcess">if set to <c>true</c> [after XSLT process].</param>
		/// <param name="additionalDependency">An optional <see cref="Assembly"/> which should be tested against.</param>
		/// <exception cref="ArgumentNullException"><paramref name="doc"/> is a null reference.</exception>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
		protected internal virtual void SaveResultAsCacheFile(string cachedFileName, string configFileName, XmlDocument doc, bool afterXsltProcess, Assembly additionalDependency = null) {
			if (doc == null) {
				throw new ArgumentNullException("doc");
			}

			string oldCacheFilePath = System.IO.Path.GetDirectoryName(cachedFileName);
			if (!Directory.Exists(oldCacheFilePath)) {
				Directory.CreateDirectory(oldCacheFilePath);
			}

			// Save sets the file times to now; they are overwritten next to act as version stamps.
			doc.Save(cachedFileName);

			if (!afterXsltProcess) {
				// Stamps copy the source times so LoadBeforeXsltFromCache can compare them for
				// equality.
				File.SetLastWriteTimeUtc(cachedFileName, File.GetLastWriteTimeUtc(configFileName));
				if (additionalDependency != null) {
					File.SetCreationTimeUtc(cachedFileName, File.GetLastWriteTimeUtc(additionalDependency.Location));
				}
			} else {
				if (XsltAssembly != null) {
					File.SetLastWriteTimeUtc(cachedFileName, File.GetLastWriteTimeUtc(XsltAssembly.Location));
				}
			}
		}

		/// <summary>
		/// Runs the write action with exclusive write access to a file.
		/// </summary>
		/// <param name="cacheFileName">Name of the cache file.</param>
		/// <param name="writeAction">The write action.</param>
		/// <exception cref="ArgumentNullException"><paramref name="cacheFileName"/> or <paramref name="writeAction"/> is a null reference.</exception>
		protected internal static void ExclusiveWriteAccess(string cacheFileName, Action writeAction) {
			if (string.IsNullOrEmpty(cacheFileName)) {
				throw new ArgumentNullException("cacheFileName");
			}

			if (writeAction == null) {
				throw new ArgumentNullException("writeAction");
			}

			// use International Mutexname(no windows backslash, which is reserved by windows),
			// because Name of mutex has maximum length of 260 characters.
			// Backslash is reserverd 
			// which describes 
			// "prefix" \ "other"
			// like 
			// "Global" \ Machine name
			// and so on.
			// We don't know which length cacheFileName could have up to 260.
			// So we begin encoding the Filename, which results in a string with a maximum length of 28.
			// http://msdn.microsoft.com/en-us/library/system.threading.mutex.aspx

			byte[] hash;
			using (SHA1CryptoServiceProvider shaM = new SHA1CryptoServiceProvider()) {
				// Upper-casing makes paths that differ only in case share one mutex. A SHA-1 hash
				// is 20 bytes, so the Base64 name is 28 characters, well under the mutex name
				// limit; Base64 can contain "/" but never a backslash.
				hash = shaM.ComputeHash(Encoding.UTF8.GetBytes(cacheFileName.ToUpperInvariant()));
			}

			// A named mutex is shared across processes, so writers in different processes
			// serialize on the same cache file.
			using (Mutex writeFileExclusiveLock = new Mutex(false, Convert.ToBase64String(hash))) {
				// only once at the same time
				try {
					bool ownLock = false;
					do {
						try {
							// An abandoned mutex is still acquired by this thread, so ownLock
							// is set in the catch and the loop ends.
							ownLock = writeFileExclusiveLock.WaitOne(100, false);
						} catch (AbandonedMutexException) {
							ownLock = true;
							// im Any CPU-Fall wird nebenbei ein anderer Prozess auch noch einen Mutex zuweisen koennen.
							// Ignorieren muss man das, da das Mutex hier nur virtuell ist.
						}
					}
					while (!ownLock);

					writeAction();
				} finally {
					// Runs even if writeAction throws; it is only reached after the loop has
					// acquired the mutex.
					writeFileExclusiveLock.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Xslt Transformation for given XML <see cref="XmlDocument" />.
		/// </summary>
		/// <param name="doc">The XmlNode to be transformed.</param>
		/// <returns>The Transformed XML.</returns>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode", Justification = "Ich brauche ein XmlDocument sonst bekomme ich kein DocumentElement.")]
		protected internal XmlDocument XsltTransform(XmlDocument doc) {
			// NOTE: XsltAssembly hat Vorrang ueber XSLT_Content
			if (XsltAssembly != null) {
				// With both set, the assembly stylesheet wins and XsltContent is ignored.
				return XsltTransform(doc, XsltFileName, XsltAssembly);
			}

			if (!string.IsNullOrEmpty(XsltContent)) {
				XmlDocument stylesheet = new XmlDocument();
				stylesheet.XmlResolver = null;
				stylesheet.LoadXml(XsltContent);
				return XmlHelper.XsltTransform(doc, stylesheet, XsltFileName);
			}

			// No stylesheet configured means the document is returned untransformed.
			return doc;
		}

		/// <summary>
		/// Xslt Transfroamtion for given <see cref="Stream" />.
		/// </summary>
		/// <param name="doc">The <see cref="Stream" />.</param>
		/// <param name="xsltFileName">Name of the XSLT file.</param>
		/// <param name="assembly"><see cref="Assembly" />, where the xsltFile should be contained in.</param>
		/// <returns>The xml transformed <see cref="XmlDocument" />.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="doc" /> is a null reference, or
		/// <paramref name="xsltFileName" /> is a null reference, or
		/// <paramref name="assembly" /> is a null reference.
		/// </exception>
		[SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode", Justification = "Ich brauche ein XmlDocument sonst bekomme ich kein DocumentElement.")]
		protected internal static XmlDocument XsltTransform(IXPathNavigable doc, string xsltFileName, Assembly assembly) {
			if (doc == null) {
				throw new ArgumentNullException("doc");
			}

			if (xsltFileName == null) {
				throw new ArgumentNullException("xsltFileName");
			}

			if (assembly == null) {
				throw new ArgumentNullException("assembly");
			}

			// Verzeichnistrennzeichen sind nicht zulässig
			string manifestResourceFile = System.IO.Path.GetFileNameWithoutExtension(assembly.ManifestModule.Name) + "." + xsltFileName.Replace('/', '.').Replace('\\', '.');

			ManifestResourceInfo manifestResourceInfo = assembly.GetManifestResourceInfo(manifestResourceFile);
			if (manifestResourceInfo == null) {
				throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find resource {0}", manifestResourceFile), manifestResourceFile);
			}

			Stream resStream = null;

			try {
				resStream = assembly.GetManifestResourceStream(manifestResourceFile);
				using (XmlReader xmlReader = XmlReader.Create(resStream)) {
					// The reader now owns the stream and disposes it, so the finally block must
					// not dispose it a second time.
					resStream = null;
					XmlDocument xsltDoc = new XmlDocument();
					xsltDoc.Load(xmlReader);
					return XmlHelper.XsltTransform(doc, xsltDoc, xsltFileName);
				}
			} finally {
				// Reached with a live stream only if XmlReader.Create threw.
				if (resStream != null) {
					resStream.Dispose();
					resStream = null;
				}
			}
		}
	}
}
