/*
 * Wraps a native license client library: the constructor loads it from the folder named by the
 * LICENSE_SERVER environment variable and verifies it with a challenge whose MD5 checksum must
 * match one computed locally. Each public operation first checks the load flag set once in the
 * constructor, and if loading failed it returns a demo or failure value without calling native
 * code. Request maps a feature's parent, level, mode and test count onto the native check call,
 * turns the short result into a License and a message, and records successful requests in a locked
 * list. Dispose releases every recorded feature before freeing the library handle. LicenseChanged
 * is backed by a window-message receiver that is created on the first subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using MiveTra.Base;
using System.Linq;
using System.IO;
using MiveTra.Base.Logging;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace MiveTra.Connectors.LicenseServer
{
    public class LicenseManager : ILicenseManager, IDisposable
    {

        #region fields

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(LicenseManager));

        /// <summary>
        /// Owns the loaded module so Dispose can free it; it stays null when LoadLibrary was never
        /// reached and is reset to null after disposal.
        /// </summary>
        private NativeMethods.LibraryHandle _LicenseClientModuleHandle;
        /// <summary>
        /// Written only in the constructor and read by every public operation to decide between
        /// native calls and fallback results.
        /// </summary>
        private readonly bool _LicenseClientIsLoaded;
        /// <summary>
        /// Registered once for the type, so every instance listens for the same system-wide message
        /// id.
        /// </summary>
        private static readonly uint _LicenseChangedWindowsMessageId = NativeMethods.RegisterWindowMessage("HG_LICENSE_CHANGED");
        private WindowMessageReceiver _LicenseChangedMessageReceiver;
        /// <summary>
        /// Holds features whose Request returned a positive code; guarded by locking on the list
        /// itself, and it can hold the same feature more than once.
        /// </summary>
        private readonly List<Feature> _Features = new List<Feature>();

        #endregion


        public LicenseManager()
            : this(false)
        {
        }

        internal LicenseManager(bool demoMode)
        {
            // Demo mode skips loading entirely, so every later call takes the not-loaded path.
            if (demoMode)
            {
                _LicenseClientIsLoaded = false;
                return;
            }
            _LicenseClientIsLoaded = LoadLicenseClientDll();
        }

        /// <summary>
        /// Returns true only when the variable is set, the file exists, LoadLibrary succeeds,
        /// authenticate returns 0 and the checksums match.
        /// </summary>
        private bool LoadLicenseClientDll()
        {
            // read path to module
            var path = Environment.GetEnvironmentVariable("LICENSE_SERVER");
            if (string.IsNullOrEmpty(path))
            {
                _Logger.ErrorFormat("The environment variable 'LICENSE_SERVER' is not set");
                return false;
            }
            var moduleFilePath = System.IO.Path.Combine(path, "LicenseClient.dll");
            // Result of read. Check if module was installed.
            if (!File.Exists(moduleFilePath))
            {
                _Logger.ErrorFormat("Couldn't found file {0}", moduleFilePath);
                return false;
            }
            if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("Call Load library {0}", moduleFilePath);
            // load unmanaged dll
            var module = NativeMethods.LoadLibrary(moduleFilePath);
            if (module == IntPtr.Zero)
            {
                // Read right after the failed call so the logged code belongs to LoadLibrary.
                var result = Marshal.GetLastWin32Error();
                _Logger.ErrorFormat("LoadLibrary of {0} fails with this error code: {1}",
                    moduleFilePath, result);
                return false;
            }
            // get library handle
            _LicenseClientModuleHandle = new NativeMethods.LibraryHandle(module, true);
            _Logger.DebugFormat("Library {0} loaded", moduleFilePath);
            // Authenticate with LicenseClient.dll
            var challengeStr = Guid.NewGuid().ToString();
            var asciiEncoding = new ASCIIEncoding();
            var test = asciiEncoding.GetBytes(challengeStr);
            // 32 bytes is the length of the lowercase hex MD5 string that GetMd5Hash builds, which
            // is what the comparison below expects.
            var challengeAndcsum = new byte[32];
            var rc =NativeMethods.authenticate(test, challengeAndcsum);
            if (rc!=0)
            {
                _Logger.ErrorFormat("authenticate returns a bad response");
                return false;
            }
            var testcsumStr = asciiEncoding.GetString(challengeAndcsum);
            // The expected checksum covers the challenge, the local date as yyyy.MM.dd and the
            // fixed text " 12:34:56", appended in that order.
            challengeStr = challengeStr + DateTime.Now.ToString("yyyy.MM.dd", CultureInfo.InvariantCulture) + " 12:34:56";
            var testHash = asciiEncoding.GetBytes(challengeStr);
            var checkSum = GetMd5Hash(testHash);
            // Ordinal comparison is case-sensitive, so the native checksum must be lowercase hex
            // to match GetMd5Hash.
            if (string.CompareOrdinal(checkSum,testcsumStr)!=0)
            {
                _Logger.ErrorFormat("Authenticate returns a different checksum. Maybe the LicenseClient.dll is manipulated.");
                if (_Logger.IsDebugEnabled)
                    _Logger.DebugFormat("Checksum from LicenseClient.dll: {0}; My Checksum: {1}", testcsumStr, checkSum);
                return false;
            }
            _Logger.Info("Authenticated with LicenseClient.dll");
            return true;
        }

        public RequestResult Request(Feature feature, bool test = false)
        {
            if (feature == null)
                throw new ArgumentNullException("feature");
            // Falls back to a Demo result with count 0 and result code 1, without touching the
            // feature list.
            if (!_LicenseClientIsLoaded)
            {
                _Logger.WarnFormat("Request impossible. Couldn't load or authenticate with the LicenseClient.dll");
                return new RequestResult(feature, License.Demo, 0, 1, "Couldn't load or authenticate with the LicenseClient.dll");
            }
            // A feature without a parent passes its own Id as the parent id.
            string parentId;
            if (feature.Parent != null)
                parentId = feature.Parent.Id;
            else
                parentId = feature.Id;
            // Any level other than Required or Low is passed as an empty string.
            string level = string.Empty;
            if (feature.Level == Level.Required)
                level = "Hard";
            else if (feature.Level == Level.Low)
                level = "Low";
            int days;
            // CountDays negates the count: TestCount 30 gives days -30, while any other mode gives
            // 30.
            if (feature.Mode == TestMode.CountDays)
                days = -1 * (int)feature.TestCount;
            else
                days = (int)feature.TestCount;
            // Flag bits are combined: test alone gives 8, zero days alone gives 4, and both give
            // 12.
            int arg = test ? 8 : 0;
            if (days == 0)
                arg |= 4;
            // Filled by the native call through the ref parameter and used below to compute the
            // remaining count.
            short startCount = 0;
            if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("Call LicenseClient.dll: check_n({0}, {1}, {2}, {3}, {4}, {5}, {6})", feature.Name, feature.Id, parentId, level, days, arg, startCount);
            // interop with LicenseClient.dll
            var result = NativeMethods.check_n(feature.Name, feature.Id, parentId, level, days, arg,
                ref startCount);
            var errorMessage = GetErrorText(result);
            var license = Result2License(result);
            if (_Logger.IsInfoEnabled)
                _Logger.InfoFormat("LicenseClient.dll check_n for {0} returns: {1} (License={2}; CountOfStartsOrDays={3}; ErrorText={4};)",
                    feature.Id, result, license, startCount, errorMessage);
            // Remaining count is TestCount minus the returned value: 30 and 5 give 25.
            var count = (int)feature.TestCount - startCount;
            if (feature.Mode == TestMode.CountDays)
            {
                // After a restart the license server returns the number of remaining days
                // instead of the number of used credits, so the value is overridden in this case.

                // This is test version
                if (license==License.Test)
                {
                    //check if instance sled is running
                    var slideState = NativeMethodsV2Caller.GetState(_Logger,feature.Id);
                    if (_Logger.IsDebugEnabled)
                        _Logger.DebugFormat("Call LicenseClient.dll: getState {0} returned ({1})", feature.Name, slideState);
                    // For a Test license whose state is LIVE_CDWN, the returned value itself
                    // becomes the count instead of the difference.
                    if (slideState == (int) InstanceState.LIVE_CDWN)
                        count = startCount;
                }
            }
            // count cant be < 0
            if (count<0)
                count = 0;

            var requestResult = new RequestResult(feature,license, (uint)count, result, errorMessage);
            // If the feature has been requested, remember it for release on dispose
            if (result > 0)
            {
                lock (_Features)
                {
                    _Features.Add(feature);
                }
            }
            return requestResult;
        }

        /// <summary>
        /// Removes the first recorded entry with the same Id before calling checkout, so the entry
        /// is dropped even when checkout fails; true only when checkout returns 0.
        /// </summary>
        public bool Release(Feature feature)
        {
            if (feature == null)
                throw new ArgumentNullException("feature");
            // Test if license server dll is available.
            if (!_LicenseClientIsLoaded)
            {
                _Logger.Warn("Request impossible. Couldn't load or authenticate with the LicenseClient.dll");
                return false;
            }
            lock (_Features)
            {
                // Matching is by Id only, so a different Feature instance with the same Id removes
                // the recorded one.
                var firstOrDefault = _Features.FirstOrDefault(f => string.CompareOrdinal(f.Id, feature.Id) == 0);
                _Features.Remove(firstOrDefault);
            }
            // interop with LicenseClient.dll
            var result = NativeMethods.checkout(feature.Id);
            if (_Logger.IsInfoEnabled)
                _Logger.InfoFormat("LicenseClient.dll checkout({0}) returns: {1}", feature.Id, result);
            // test if licenseClient released the feature code.
            return result == 0;
        }

        /// <returns>true means success</returns>
        public bool Hide(Feature feature)
        {
            if (feature == null)
                throw new ArgumentNullException("feature");
            // Test if license server dll is available.
            if (!_LicenseClientIsLoaded)
            {
                _Logger.Warn("Request impossible. Couldn't load or authenticate with the LicenseClient.dll");
                return false;
            }
            // interop with LicenseClient.dll
            var result = NativeMethods.hide(feature.Id);
            if (_Logger.IsInfoEnabled)
                _Logger.InfoFormat("LicenseClient.dll hide({0}) returns: {1}", feature.Id, result);
            // test if licenseClient successfully hide the feature code.
            return result == 0;
        }

        /// <summary>
        /// The secondary value returned through result2 is not used; only the main code is mapped,
        /// so negative error codes and 4 come back as License.Unknown.
        /// </summary>
        public License InsertCode(Feature feature, string serial)
        {
            if (feature == null)
                throw new ArgumentNullException("feature");
            // Null serial is rejected before the load check, so it throws even in demo mode.
            if (serial == null)
                throw new ArgumentNullException("serial");
            // Test if license server dll is available.
            if (!_LicenseClientIsLoaded)
            {
                _Logger.Warn("Request impossible. Couldn't load or authenticate with the LicenseClient.dll");
                return License.Demo;
            }
            short result2 = 0;
            var result = NativeMethodsV2Caller.InsertCode(_Logger, feature.Id,serial,ref result2);
            if (_Logger.IsInfoEnabled)
                _Logger.InfoFormat("LicenseClient.dll insertCode({0}) returns: {1}", feature.Id, result);
            return Result2License(result);
        }

        public void SetTestEndDate( Feature feature, long cryptDate)
        {
            if (feature == null)
                throw new ArgumentNullException("feature");
            // Test if license server dll is available.
            if (!_LicenseClientIsLoaded)
            {
                _Logger.Warn("Request impossible. Couldn't load or authenticate with the LicenseClient.dll");
                return;
            }
            // The result is only logged; callers get no indication of failure, and cryptDate is
            // passed through unchanged.
            var result = NativeMethodsV2Caller.SetTestEndDate(_Logger, feature.Id,cryptDate);
            if (_Logger.IsInfoEnabled)
                _Logger.InfoFormat("LicenseClient.dll SetTestEndDate({0}) returns: {1}", feature.Id, result);
            return;
        }

        public bool Display(Feature feature)
        {
            if (feature == null)
                throw new ArgumentNullException("feature");
            // Test if license server dll is available.
            if (!_LicenseClientIsLoaded)
            {
                _Logger.Warn("Request impossible. Couldn't load or authenticate with the LicenseClient.dll");
                return false;
            }
            // interop with LicenseClient.dll
            var result = NativeMethods.setCode(feature.Id);
            if (_Logger.IsInfoEnabled)
                _Logger.InfoFormat("LicenseClient.dll setCode({0}) returns: {1}", feature.Id, result);
            // test if licenseClient successfully set the feature code.
            return result == 0;
        }

        public event EventHandler LicenseChanged
        {
            add
            {
                // The receiver is created lazily on the first subscription, and the native message
                // is hooked only once however many handlers are added.
                if (_LicenseChangedMessageReceiver == null)
                {
                    // No synchronizing object is passed to the receiver.
                    _LicenseChangedMessageReceiver = new WindowMessageReceiver((ISynchronizeInvoke)null);
                    _LicenseChangedMessageReceiver.RegisterMessage((int)_LicenseChangedWindowsMessageId);
                    _LicenseChangedMessageReceiver.MessageReceived += LicenseChangedMessageReceived;
                }
                LicenseChangedInternal += value;
            }
            remove
            {
                LicenseChangedInternal -= value;
                // The receiver is unhooked and dropped only after the last handler has gone.
                if (LicenseChangedInternal == null && _LicenseChangedMessageReceiver != null)
                {
                    _LicenseChangedMessageReceiver.MessageReceived -= LicenseChangedMessageReceived;
                    _LicenseChangedMessageReceiver = null;
                }
            }
        }

        private event EventHandler LicenseChangedInternal;

        private void LicenseChangedMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            FireLicenseChangedEvent();
        }

        private void FireLicenseChangedEvent()
        {
            // Copying to a local keeps the null check and the call consistent if the last handler
            // is removed in between.
            var handler = LicenseChangedInternal;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Produces lowercase hex, two characters per byte: byte 0x0A converts to "a" and is padded
        /// to "0a", so 16 hash bytes give 32 characters.
        /// </summary>
        private static string GetMd5Hash(byte[] bytesToHash)
        {
            byte[] hashFromBytes ;
            // Using MD5 class
            using (MD5 oMD5 = new MD5CryptoServiceProvider())
            {
                hashFromBytes = oMD5.ComputeHash(bytesToHash);
            }
            StringBuilder sbHashString = new StringBuilder();
            foreach (byte b in hashFromBytes)
            {
                var value = Convert.ToString(b,16);
                if (value.Length==1)
                    sbHashString.Append("0");
                sbHashString.Append(value);
            }
            return sbHashString.ToString();    
        }

        private static string GetErrorText(short resultCode)
        {
            // Codes 1 to 4 are not errors and give an empty message; unlisted codes are formatted,
            // e.g. -5 gives "Unknown error code -5".
            switch (resultCode)
            {
                case -140:
                    return "ERR_NODATA: No data received";
                case -130:
                    return "ERR_NORESPONCE: No response";
                case -120:
                    return "ERR_WHILESENDINGDATA: Error during sending data";
                case -110:
                    return "ERR_WHILEFIRSTCONTACT: Error while waiting for permission to send";
                case -100:
                    return "ERR_CANTCONNECT: Can't connect to server.";
                case -4:
                    return "ERR_NO_SINGLE_LICENSE: No single workstation license";
                case -3:
                    return "ERR_APPID_MISMATCH: AppID and ParentID has a different length";
                case -2:
                    return "ERR_CANTSTARTSERVER: Server couldn't be started";
                case -1:
                    return "ERR_UNKNOWN: Unknown error";
                case 4:
                case 3:
                case 2:
                case 1:
                    return string.Empty;
            }
            return string.Format(CultureInfo.InvariantCulture, "Unknown error code {0}", resultCode);
        }

        private static License Result2License(short resultCode)
        {
            // return type of check_n function is the detected license level:
            switch (resultCode)
            {
                case 3: // full license
                    return License.Full;
                case 2:
                    return License.Test;
                case 1:
                    return License.Demo;
                default:
                    return License.Unknown;
            }
        }

        public void Dispose()
        {
            // Finalization is suppressed because the handle is released here; the class defines no
            // finalizer of its own.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Features are released before the module handle is freed, so the checkout calls still
            // reach the loaded library.
            if (disposing)
            {
                // release all features if feature is localy hosted
                Feature[] featuresToRelease;
                // Copying and clearing under the lock lets Release run outside it, since Release
                // takes the same lock itself.
                lock (_Features)
                {
                    featuresToRelease = _Features.ToArray();
                    _Features.Clear();
                }
                if (_Logger.IsDebugEnabled)
                    _Logger.DebugFormat("Release {0} features", featuresToRelease.Length);
                foreach (var feature in featuresToRelease)
                {
                    // Release checks the load flag, so after a failed load each call only logs a
                    // warning and skips checkout.
                    Release(feature);
                }
                // Clean up unmanaged resources.
                if (_LicenseClientModuleHandle != null && !_LicenseClientModuleHandle.IsInvalid)
                {
                    _LicenseClientModuleHandle.Dispose();
                    _LicenseClientModuleHandle = null;
                }
            }
        }
    }
}
