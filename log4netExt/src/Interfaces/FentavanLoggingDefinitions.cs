/*
 * Works out the logging environment settings once per process: where the configuration lives in
 * the registry, which installation kind this machine is, the machine and host identifiers, whether
 * MaR is on, and the reporting configuration folder. The static Instance field builds the only
 * object through the private constructor, and Initialize then fills every property in a fixed
 * order. That order is registry path, base hive, an optional grant of registry rights to the
 * built-in Users group, then InstallationTarget, which the machine-number and host-name lookups
 * depend on. Values come from LocalMachine registry entries and environment variables. Every
 * failure is logged through LogLog and replaced by a default instead of being thrown.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using log4net;
using log4net.Util;
using InstallationTarget = log4net.Util.ConstantDefinitions.InstallationTarget;

namespace log4net.Interfaces
{
    /// <summary>
    /// Class to Handle General FentavanLogging specified environment configurations.
    /// </summary>
    public class FentavanLoggingDefinitions : IFentavanLoggingDefinitions
    {
        #region Inner Classes
        /// <summary>
        /// Helper class to Register Fentavan-Registry-Growing Secure-Rights for Everyone.
        /// </summary>
        private class RegistryRightsHelper
        {
            /// <summary>
            /// Create a RegistryRightsHelper to Ensure Registry-Grants for a given SubKey of Base-Key
            /// to Everyone (BuildinUsers)
            /// </summary>
            /// <param name="basekey">basekey for the subkey to edit rights for</param>
            /// <param name="registrySubKey">subkey to edit rights for</param>
            public RegistryRightsHelper( RegistryKey basekey, string registrySubKey )
            {
                // Both fields are only stored here; the constructor does no registry access, and
                // SetRegistryRights does all the work later.
                _BaseKey = basekey;
                _RegistrySubKey = registrySubKey;
            }

            /// <summary>
            /// Perform SetAccess to the Fentavan Registry for Everyone
            /// </summary>
            internal void SetRegistryRights()
            {
                // Stays null when the key is missing or opening it fails, which makes the whole
                // permission-granting block below skip.
                UserRegistryAccessRights rights = null;
                try
                {
                    // The first open is read-only because it only serves to build the rights check
                    // for the current Windows identity, so a user without write access still gets
                    // this far.
                    using ( RegistryKey key = this._BaseKey.OpenSubKey( this._RegistrySubKey ) )
                    {
                        if ( key != null )
                        {
                            // The rights object is built while the read-only key is still open,
                            // since the using block disposes the key right after.
                            rights = new UserRegistryAccessRights( key, WindowsIdentity.GetCurrent() );
                        }
                    }
                }
                catch ( Exception )
                {
                    // Failure here is not fatal: only a debug message is written, and rights
                    // remains null, so nothing is granted.
                    if ( LogLog.IsDebugEnabled )
                    {
                        LogLog.Debug( string.Format( "Could not get Rights on registryKey {0}", this._BaseKey ) );
                    }
                    // ignore, the rights stay undetermined
                }

                // Granting is attempted only when the current identity may change permissions on
                // the key, so ordinary users never reach the writable open below.
                if ( rights != null && rights.CanChangePermissions() )
                {
                    try
                    {
                        // The key is reopened with writable set to true, since the new security is
                        // written back through this handle with SetAccessControl.
                        using ( RegistryKey key = this._BaseKey.OpenSubKey( this._RegistrySubKey, true ) )
                        {
                            if ( key != null )
                            {
                                // The first rule lets the built-in Users group write the key. It
                                // is inherited by both subkeys and values (ContainerInherit |
                                // ObjectInherit), and PropagationFlags.None makes it apply to this
                                // key itself as well.
                                var permissionsToWriteKey = new RegistryAccessRule (
                                    new SecurityIdentifier( WellKnownSidType.BuiltinUsersSid, null ),
                                    RegistryRights.WriteKey,
                                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                    PropagationFlags.None,
                                    AccessControlType.Allow
                                    );

                                // The second rule grants Delete to Users with
                                // PropagationFlags.InheritOnly, so it applies only to child keys
                                // and not to the config key itself.
                                var permissionsToDeleteChildrenKey = new RegistryAccessRule(
                                    new SecurityIdentifier( WellKnownSidType.BuiltinUsersSid, null ),
                                    RegistryRights.Delete,
                                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                    PropagationFlags.InheritOnly,
                                    AccessControlType.Allow
                                    );

                                // Get a RegistrySecurity object that represents the
                                // current security settings.
                                RegistrySecurity rSecurity = key.GetAccessControl();
                                // Includes both explicit and inherited rules (true, true) and
                                // resolves identities to SecurityIdentifier, so that they compare
                                // against the SIDs built above.
                                var accessRules = rSecurity.GetAccessRules( true, true, typeof( SecurityIdentifier ) );
                                // These flags record whether an exactly matching rule already
                                // exists. Every compared property, IsInherited included, must
                                // equal the wanted rule, so an inherited or broader grant does not
                                // count as a match.
                                bool hasRightToWriteKey = false;
                                bool hasRightToDeleteChildren = false;
                                foreach ( var accessRule in accessRules )
                                {
                                    // Rules that are not RegistryAccessRule are skipped by the
                                    // null check below.
                                    var rule = ( accessRule as RegistryAccessRule );
                                    if ( rule != null )
                                    {
                                        // user has rights to change key              
                                        if ( rule.AccessControlType == permissionsToWriteKey.AccessControlType && rule.IdentityReference == permissionsToWriteKey.IdentityReference && rule.InheritanceFlags == permissionsToWriteKey.InheritanceFlags && rule.IsInherited == permissionsToWriteKey.IsInherited && rule.PropagationFlags == permissionsToWriteKey.PropagationFlags && rule.RegistryRights == permissionsToWriteKey.RegistryRights )
                                        {
                                            // Marks the write rule as already present, so it will
                                            // not be added again.
                                            hasRightToWriteKey = true;
                                        }

                                        // users has rights to delete child keys
                                        if (rule.AccessControlType == permissionsToDeleteChildrenKey.AccessControlType && rule.IdentityReference == permissionsToDeleteChildrenKey.IdentityReference && rule.InheritanceFlags == permissionsToDeleteChildrenKey.InheritanceFlags && rule.IsInherited == permissionsToDeleteChildrenKey.IsInherited && rule.PropagationFlags == permissionsToDeleteChildrenKey.PropagationFlags && rule.RegistryRights == permissionsToDeleteChildrenKey.RegistryRights)
                                        {
                                            // Marks the child-delete rule as already present, so
                                            // it will not be added again.
                                            hasRightToDeleteChildren = true;
                                        }
                                    }

                                    // Scanning stops once both rules have been found; a rule list
                                    // that lacks either one is walked to the end.
                                    if ( hasRightToWriteKey )
                                    {
                                        if ( hasRightToDeleteChildren )
                                        {
                                            break;
                                        }
                                    }
                                } // end foreach accesRule in accessrules
                                // Only the ModifyAccessRule calls below write this flag. It stays
                                // false when neither rule needs adding, and then SetAccessControl
                                // is skipped.
                                bool modified = false;
                                // Adds the write rule only when no identical rule was found, so
                                // repeated start-ups do not stack up duplicate entries.
                                if ( !hasRightToWriteKey )
                                {
                                    // add access right to build-in identity
                                    rSecurity.ModifyAccessRule( AccessControlModification.Add, permissionsToWriteKey, out modified );
                                }

                                // Same check for the child-delete rule, which is independent of
                                // whether the write rule was present.
                                if ( !hasRightToDeleteChildren )
                                {
                                    // add access right to build-in identity
                                    rSecurity.ModifyAccessRule( AccessControlModification.Add, permissionsToDeleteChildrenKey, out modified );
                                }

                                // Set the new access settings in security if there have any 
                                // changes.
                                if ( modified )
                                {
                                    // Writes the changed descriptor back to the key; until this
                                    // call, the added rules exist only in the rSecurity object.
                                    key.SetAccessControl( rSecurity );
                                    // Debug output only; LogLog decides whether it is emitted.
                                    LogLog.Debug( "Setted registryrights" );
                                }
                            } // end key != null
                        } // end using ( RegistryKey key = _BaseKey.OpenSubKey( _RegistrySubKey, true ) ) 
                    }
                    catch ( Exception e )
                    {
                        // Any failure in the granting path, such as SetAccessControl being
                        // refused, is logged as a warning and swallowed, so construction of the
                        // singleton goes on.
                        LogLog.Warn( "Could not set access control on registrySubKey" + this._RegistrySubKey, e );
                        // ignore this exception
                    }
                }
                return;
            }

            /// <summary>
            /// A path relative to _BaseKey with its leading backslash already stripped by
            /// Initialize.
            /// </summary>
            private string _RegistrySubKey;
            /// <summary>
            /// The hive itself (LocalMachine in the only shown caller), not an opened subkey.
            /// </summary>
            private RegistryKey _BaseKey;

        } // end class RegistryRightsHelper
        #endregion

        #region Constructor & Initializer
        /// <summary>
        /// Ensures existence, readableness and values plausibility of the relevant 
        /// Fentavan FentavanLoggingService\\Config registry keys and exposes the corresponding FentavanLoggingDefinitions
        /// </summary>
        /// <remarks>
        /// default Constructor ( not possible as we are singleton )
        /// </remarks>
        private FentavanLoggingDefinitions()
        {
            // Initialize is the only place where the properties are set; their private setters
            // leave no other writer in this class.
            this.Initialize();
        }

        /// <summary>
        /// Returns if the currently executing app is 32/64Bit
        /// </summary>
        private bool Is64Bit
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so this reflects the
            // running process, not the operating system.
            get { return IntPtr.Size == 8; }
        }

        /// <summary>
        /// Implicitly Initialize all FentavanLoggingDefinitions
        /// </summary>
        private void Initialize()
        {
            // ensure Regsitry Location dependend on 32/64Bit and access rights
            if ( this.Is64Bit )
            {
                // The stored path keeps a leading backslash. Every registry call below passes
                // Substring(1), which drops exactly that first character to form a path relative
                // to the hive.
                this.RegistryKeyNameFentavanLoggingServiceConfig = "\\SOFTWARE\\Wow6432Node\\Fentavan Group\\FentavanLoggingService\\Config\\";
            }
            else
            {
                this.RegistryKeyNameFentavanLoggingServiceConfig = "\\SOFTWARE\\Fentavan Group\\FentavanLoggingService\\Config\\";
            }

            // Picks LocalMachine or CurrentUser. Only this property depends on that choice; the
            // later lookups (installation target, MaR, reporting directory) always read
            // LocalMachine directly.
            this.RegistryConfigurationBaseKey = GetRegistryConfigurationBaseKey( this.RegistryKeyNameFentavanLoggingServiceConfig.Substring( 1 ) );
            // A reference comparison against the static Registry.LocalMachine instance, which
            // GetRegistryConfigurationBaseKey returns as is when it chooses that hive.
            if ( this.RegistryConfigurationBaseKey == Registry.LocalMachine )
            {
                // be sure to have the access-rights for every user on files and
                // registries, in the case that the assemblies are used by users's
                // the opposite to security-standards but we as FENTAVAN have to care
                // for all user, not for machines
                RegistryRightsHelper RegistryRightsProvider = new RegistryRightsHelper( this.RegistryConfigurationBaseKey, this.RegistryKeyNameFentavanLoggingServiceConfig.Substring( 1 ) );
                // Runs before the values are read, but the reads below do not depend on its
                // success, since it swallows its own failures.
                RegistryRightsProvider.SetRegistryRights();
            }

            // Must run before the two lines that read this.InstallationTarget, since the machine
            // number and host name choose their environment variables by it.
            this.InstallationTarget = FentavanLoggingDefinitions.GetInstallationTarget( this.RegistryKeyNameFentavanLoggingServiceConfig.Substring( 1 ) );
            // Missing key, missing value or unparsable text all leave MaR enabled.
            MaREnabled = GetMaREnabled( this.RegistryKeyNameFentavanLoggingServiceConfig.Substring( 1 ) );
            // Null for PowerControlV1 or V2 when the matching variable is unset, and empty for AV.
            FentavanMachineNumber = GetFentavanMachineNumber( this.InstallationTarget );
            FentavanHostName = GetFentavanHostName( this.InstallationTarget );
            // May be null when neither the registry value nor the CommonApplicationData default
            // could be resolved.
            ReportingConfigDirectory = GetReportingConfigDirectory( this.RegistryKeyNameFentavanLoggingServiceConfig.Substring( 1 ) );
            // A fixed reference date, independent of the registry and the environment.
            RefDateForDuration = new DateTime( 1950, 1, 1, 0, 0, 0 );

            return;
        }
        #endregion

        #region Static members

        /// <summary>
        /// Top folder name below CommonApplicationData used for the default reporting configuration
        /// path.
        /// </summary>
        private static readonly string _FentavanCommonDataPathExtension = "Fentavan Group";
        /// <summary>
        /// Environment variable whose integer value 2 selects PowerControlV2 when the registry
        /// gives no installation target.
        /// </summary>
        private static readonly string _Homagcontroltype = "HGCTRLTYPE";
        /// <summary>
        /// The PowerControlV1 machine number. Its mere presence also marks a machine as
        /// PowerControlV1 during environment detection.
        /// </summary>
        private static readonly string _PcV1MachineNumber = "HOMAGMACHINENUMBER";
        private static readonly string _PcV2MachineNumber = "HGMACHINENUMBER";
        /// <summary>
        /// Each V1/V2 pair names the same value for the two targets; the installation target
        /// decides which member of a pair is read.
        /// </summary>
        private static readonly string _PcV1GroupNumber = "GROUPNUMBER";
        private static readonly string _PcV2GroupNumber = "HGNWGROUPNUMBER";
        private static readonly string _PcV1PcNumber = "PCNUMBER";
        private static readonly string _PcV2PcNumber = "HGNWPCNUMBER";


        /// <summary>
        /// Exposed only through the RegistrySubKeyName and RegistryIdLogFileName properties; this
        /// class never reads these values itself.
        /// </summary>
        private static readonly string _RegistryKeyNameConfiguredLogger = "configuredLogger";
        private static readonly string _RegistryKeyNameUsedLogger = "usedLogger";
        private static readonly string _RegistryKeyNameLogConfigFile = "logConfigFile";

        /// <summary>
        /// Of these value names, only marOff, reportingConfigDirectory and installationTarget are
        /// read here; the rest are only exposed through the RegistryId properties.
        /// </summary>
        private static readonly string _RegistryIdProcessName = "processName";
        private static readonly string _RegistryIdInstanceName = "instanceName";
        private static readonly string _RegistryIdApplicationDirectory = "applicationDirectory";
        private static readonly string _RegistryIdApplicationName = "applicationName";
        private static readonly string _RegistryIdLog4NetExtVersion = "log4netExtVersion";
        private static readonly string _RegistryIdMaRDisabled = "marOff";
        private static readonly string _RegistryIdReportingConfigDirectory = "reportingConfigDirectory";
        private static readonly string _RegistryIdInstallationTarget = "installationTarget";

        #endregion

        /// <summary>
        /// Provides Logging specific constant definitions.
        /// </summary>
        private static readonly IFentavanLoggingDefinitions _Instance = new FentavanLoggingDefinitions();

        /// <summary>
        /// Provides Logging specific constant definitions.
        /// </summary>
        public static IFentavanLoggingDefinitions Instance { get { return _Instance; } }

        /// <summary>
        /// Version of this extension
        /// </summary>
        public Version Version { get { return new Version( 1, 0, 1, 0 ); } }

        #region registry id's

        // generic settings
        /// <summary>
        /// Registry Identifier for ApplicationName
        /// </summary>
        public string RegistryIdApplicationName { get { return _RegistryIdApplicationName; } }

        /// <summary>
        /// Registry Identifier to get the Version of the LoggingExtension
        /// </summary>
        public string RegistryIdLog4NetExtVersion { get { return _RegistryIdLog4NetExtVersion; } }

        /// <summary>
        /// Registry Identifier for ApplicationDirectory
        /// </summary>
        public string RegistryIdApplicationDirectory { get { return _RegistryIdApplicationDirectory; } }
        /// <summary>
        /// Registry Identifier for the Applications InstanceName
        /// </summary>
        public string RegistryIdInstanceName { get { return _RegistryIdInstanceName; } }
        /// <summary>
        /// Registry Identifier for the InstallationTarget
        /// </summary>
        public string RegistryIdInstallationTarget { get { return _RegistryIdInstallationTarget; } }


        /// <summary>
        /// Registry Identifier for ProcessName
        /// </summary>
        public string RegistryIdProcessName { get { return _RegistryIdProcessName; } }

        /// <summary>
        /// Registry Identifier to Source of the active LogFilename
        /// </summary>
        public string RegistryIdLogFileName { get { return _RegistryKeyNameLogConfigFile; } }

        /// <summary>
        /// Registry Identifier to get the MaR Setting.
        /// </summary>
        public string RegistryIdMaRDisabled { get { return _RegistryIdMaRDisabled; } }

        /// <summary>
        /// Registry Identifier for the ReportingConfigDirectory
        /// </summary>
        public string RegistryIdReportingConfigDirectory { get { return _RegistryIdReportingConfigDirectory; } }

        /// <summary>
        /// String for convenience user the Key How the Registry Value for the Configured Logger is Stored
        /// </summary>
        public string RegistrySubKeyNameConfiguredLogger { get { return _RegistryKeyNameConfiguredLogger; } }
        /// <summary>
        /// String for convenience user the Key How the Registry Value for the Used Logger is Stored
        /// </summary>
        public string RegistrySubKeyNameUsedLogger { get { return _RegistryKeyNameUsedLogger; } }
        /// <summary>
        /// Registry path of the FentavanLoggingService configuration key
        /// </summary>
        public string RegistryKeyNameFentavanLoggingServiceConfig
        {
            // Set once by Initialize to a path with a leading backslash, chosen by process
            // bitness.
            get;
            private set;
        }

        /// <summary>
        /// The Base Key that should be used to read and write Registry Key-Values.\n
        /// The BaseKey is either RegistryKeyNameFentavanLoggingServiceConfig within LocalMachine Tree
        /// if the HostMachine has Right to create that Key and the user has Rights to Write to that Key\n
        /// Otherwise RegistryKeyNameFentavanLoggingServiceConfig within CurrentUser Tree will be used. Which
        /// will work surely, but with some drawbacks as the FENTAVANService that is influencing logging-options
        /// can not read these Registry Keys.
        /// </summary>
        public Microsoft.Win32.RegistryKey RegistryConfigurationBaseKey
        {
            // Holds the hive itself, never a subkey; the config path is applied on top of it, as
            // RegistryRightsHelper does.
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// True if MaR is enabled, i.e. not disabled in registry
        /// </summary>
        public bool MaREnabled { get; private set; }

        // identify the machine
        /// <summary>
        /// Helper for the LogFile-Name to be unique across machines, which has 
        /// been created from GROUPNUMBER and PCNUMBER.
        /// /// </summary>
        public string FentavanMachineNumber { get; private set; }
        
        // string delaring the host name, is pretty much usefull for pinning
        // the log entry to the source machine when used with message queues
        /// <summary>
        /// Helper for the host name, is pretty much usefull for pinning
        /// the log entry to the source machine when used with message queues.
        /// /// </summary>
        public string FentavanHostName { get; private set; }

        /// <summary>
        /// Directory for Reporting Config
        /// May not be accessible for User
        /// </summary>
        public string ReportingConfigDirectory { get; private set; }

        /// <summary>
        /// Reference DateTime for the Log Options Calculation of the Duration
        /// </summary>
        public DateTime RefDateForDuration { get; private set; }

        /// <summary>
        /// Decides which environment variables feed FentavanMachineNumber and FentavanHostName. It
        /// comes from the registry value when one is present, otherwise from environment variables.
        /// </summary>
        public InstallationTarget InstallationTarget
        {
            get;
            private set;
        }

        #region helper methods        
        
        /// <summary>
        /// Get InstallationTarget enum based on the value that is read from the registry
        /// </summary>
        private static InstallationTarget GetInstallationTarget(string registrySubKey)
        {
            InstallationTarget target;
            // Stays empty when the key or value is missing, which sends the method to environment
            // detection.
            string installationTarget = "";
            try
            {
                using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey( registrySubKey ))
                {
                    if ( subkey != null )
                    {
                        // The as cast turns a value stored with a non-string type into null, which
                        // IsNullOrEmpty below treats like a missing value.
                        installationTarget = subkey.GetValue( _RegistryIdInstallationTarget ) as string;
                        subkey.Close();
                    }
                }
            }
            catch ( Exception e )
            {
                // Read errors are logged and treated like a missing value.
                LogLog.Warn( e.Message );
            }

            if ( !string.IsNullOrEmpty( installationTarget ) )
            {
                try
                {
                    // The parse ignores case, so "av" matches AV. Enum.Parse also accepts a
                    // numeric string.
                    target = ( InstallationTarget )Enum.Parse( typeof( InstallationTarget ), installationTarget, true );
                }
                catch ( Exception )
                {
                    // default value if enum value is not existent.
                    target = InstallationTarget.AV;
                }
            }
            else
            {
                // Environment detection runs only for an absent or empty value; unparsable text
                // instead defaults to AV above.
                target = GetInstallationTargetFromSystem();
            }

            return target;
        }

        /// <summary>
        /// Determine InstallationTarget by Reading EnviromentVariables
        /// </summary>
        /// <returns>InstallationTarget</returns>
        private static InstallationTarget GetInstallationTargetFromSystem()
        {
            InstallationTarget target;
            int hgControlType = 0;
            // TryParse fails on an unset variable or on non-numeric text, so the test is false.
            // For example, HGCTRLTYPE=2 gives PowerControlV2, while HGCTRLTYPE=1 falls through to
            // the V1 check.
            if ( Int32.TryParse( Environment.GetEnvironmentVariable( _Homagcontroltype ), out hgControlType ) && hgControlType == 2 ) // PCV2
            {
                target = InstallationTarget.PowerControlV2;
            }
            else if ( Environment.GetEnvironmentVariable( _PcV1MachineNumber ) != null )
            {
                // Reached when HGCTRLTYPE is not 2 but the V1 machine-number variable is defined.
                target = InstallationTarget.PowerControlV1;
            }
            else
            {
                // AV is the fallback when neither marker variable is present.
                target = InstallationTarget.AV;
            }
            return target;
        }

        /// <summary>
        /// Determine if MaR is enabled by Reading Registry. If the value for "marOff" is
        /// set to true, return false. In all other cases return true.
        /// </summary>
        private static bool GetMaREnabled(string registrySubKey)
        {
            // Defaults to false, so MaR stays enabled when the key, the value or the parse is
            // missing.
            bool mardisabled = false;
            try
            {
                using ( RegistryKey subkey = Registry.LocalMachine.OpenSubKey( registrySubKey ) )
                {
                    if ( subkey != null )
                    {
                        // The default "" stands in for a missing value. An empty string fails
                        // TryParse and leaves mardisabled false.
                        string boolStr = subkey.GetValue( _RegistryIdMaRDisabled, "" ).ToString();
                        if ( boolStr != null )
                        {
                            // bool.TryParse accepts only "true" or "false" in any letter case.
                            // "True" disables MaR, while "1" fails the parse, which yields false
                            // and keeps MaR enabled.
                            bool.TryParse( boolStr, out mardisabled );
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                // Errors are logged, and the default result (enabled) is returned.
                LogLog.Error( "Could not read MaROff from registry", e );
            }

            // return true for MaREnabled - if !mardisabled, so we invert the value
            return !mardisabled;
        }

        /// <summary>
        /// Returns RegistryKey to use for storing and reading configuration keys by 
        /// i) Verifying  the User has Write Access to LocalMachine and the Key 
        ///       exists, or if yet not exists the Registry can be written to the 
        ///       LocalMachine tree.
        /// ii) Falling back to the CurrentUser Registry, if the above ones fail.
        /// </summary>
        /// <param name="registrySubKey">path to Registry Sub-Key</param>
        private static RegistryKey GetRegistryConfigurationBaseKey( string registrySubKey )
        {
            try
            {
                // First step: the key already exists in LocalMachine and can be opened for
                // reading.
                using ( RegistryKey readableAndExistingKey = Registry.LocalMachine.OpenSubKey( registrySubKey ) )
                {
                    if ( readableAndExistingKey != null )
                    {
                        // The write check is made for the current Windows identity against the
                        // existing key.
                        UserRegistryAccessRights rights = new UserRegistryAccessRights( readableAndExistingKey, WindowsIdentity.GetCurrent() );
                        if ( rights.CanWriteKey() )
                        {   // in that case we are done, so return
                            // Returns the hive, not the opened key, which the using block
                            // disposes.
                            return Registry.LocalMachine;
                        }
                    }
                }

                // there yet has been no return statement, so we have to check further
                UserRegistryAccessRights lmcUserRights = new UserRegistryAccessRights( Registry.LocalMachine, WindowsIdentity.GetCurrent() );
                // Second step: reached when the key is missing or not writable for this identity;
                // the check is made on the LocalMachine root itself.
                if ( lmcUserRights.CanCreateSubKey() )
                {   // the user/system is capable of creating a sub key, so can we, 
                    // that means we would create the not existing key and are done for all calls on this 
                    // application and not just current user
                    using ( RegistryKey createdKey = Registry.LocalMachine.CreateSubKey( registrySubKey ) )
                    {
                        // CreateSubKey also opens a key that already exists. So an existing key
                        // that failed the write check can still end up here and return
                        // LocalMachine when subkeys may be created at the root.
                        if ( createdKey != null )
                        {
                            return Registry.LocalMachine;
                        }
                    }
                }
            }
            catch ( Exception )
            {
                // Any exception in either step, such as access being denied on CreateSubKey, falls
                // through to CurrentUser.
                LogLog.Debug( "Could not use RegistryKey LocalMachine, using CurrentUser instead." );
                // ignore and use HKEY_CURRENT_USER
            }

            // fallback to cu as nothing in lmc seems to work
            return Registry.CurrentUser;
        }


        /// <summary>
        /// Determine MiveTraNumber. Value is read from Environment Variable; 
        /// possible different on different platforms
        /// </summary>
        private static string GetMiveTraNumber( InstallationTarget target )
        {
            // Every case reassigns this. For V1 or V2 an unset variable yields null, not empty,
            // and GetFentavanHostName handles both.
            string groupNumber = string.Empty;

            switch ( target )
            {
                case InstallationTarget.PowerControlV1:
                    // GetEnvironmentVariable returns null when the variable is unset. The warning
                    // is only logged, and the null is passed on.
                    groupNumber = Environment.GetEnvironmentVariable( _PcV1GroupNumber );
                    if ( groupNumber == null )
                    {
                        LogLog.Warn( "EnvironmentVariable [" + _PcV1GroupNumber + "] not defined" );
                    }
                    break;
                case InstallationTarget.PowerControlV2:
                    // Same handling as V1, read from the V2 variable name.
                    groupNumber = Environment.GetEnvironmentVariable( _PcV2GroupNumber );
                    if ( groupNumber == null )
                    {
                        LogLog.Warn( "EnvironmentVariable [" + _PcV2GroupNumber + "] not defined" );
                    }
                    break;
                // AV never has a group number, so GetFentavanHostName always falls back to the
                // system host name for it.
                case InstallationTarget.AV:
                    // group number is empty here
                    groupNumber = string.Empty;
                    break;
            }

            return groupNumber;
        }

        /// <summary>
        /// Determine FentavanPcNumber. Value is read from Environment Variable; 
        /// possible different on different platforms
        /// </summary>
        private static string GetFentavanPcNumber( InstallationTarget target )
        {
            string pcNumber = string.Empty;

            switch ( target )
            {
                case InstallationTarget.PowerControlV1:
                    // Null when unset; only a warning is logged.
                    pcNumber = Environment.GetEnvironmentVariable( _PcV1PcNumber );
                    if ( pcNumber == null )
                    {
                        LogLog.Warn( "EnvironmentVariable [" + _PcV1PcNumber + "] not defined" );
                    }
                    break;
                case InstallationTarget.PowerControlV2:
                    // Same handling as V1, read from the V2 variable name.
                    pcNumber = Environment.GetEnvironmentVariable( _PcV2PcNumber );
                    if ( pcNumber == null )
                    {
                        LogLog.Warn( "EnvironmentVariable [" + _PcV2PcNumber + "] not defined" );
                    }
                    break;
                // AV never has a PC number.
                case InstallationTarget.AV:
                    // pc number is empty here
                    pcNumber = string.Empty;
                    break;
            }

            return pcNumber;
        }

        /// <summary>
        /// Determine RegistryKeyNameFentavanMachineNumber. Value is read from Environment
        /// Variable; possible different one different platforms
        /// </summary>
        private static string GetFentavanMachineNumber( InstallationTarget target )
        {
            string machineNumber = string.Empty;

            switch ( target )
            {
                case InstallationTarget.PowerControlV1:
                    // An unset variable leaves the result null, and Initialize stores it in
                    // FentavanMachineNumber unchanged.
                    machineNumber = Environment.GetEnvironmentVariable( _PcV1MachineNumber );
                    if ( machineNumber == null )
                    {
                        LogLog.Warn( "EnvironmentVariable [" + _PcV1MachineNumber + "] not defined" );
                    }
                    break;
                case InstallationTarget.PowerControlV2:
                    // Same handling as V1, read from the V2 variable name.
                    machineNumber = Environment.GetEnvironmentVariable( _PcV2MachineNumber );
                    if ( machineNumber == null )
                    {
                        LogLog.Warn( "EnvironmentVariable [" + _PcV2MachineNumber + "] not defined" );
                    }
                    break;
                case InstallationTarget.AV:
                    // AV machines get an empty machine number.
                    machineNumber = "";
                    break;
            }

            return machineNumber;
        }

        /// <summary>
        /// Determine RegistryKeyNameFentavanHostName. Value is either a combined string of the 
        /// group number and pc number (format: M&lt;GROUPNUMBER&gt;_PC&lt;PCNUMBER&gt;) or the 
        /// value of SystemInfo.HostName (if one of the two above values is missing)
        /// </summary>
        private static string GetFentavanHostName( InstallationTarget target )
        {
            // Both parts come from environment variables chosen by target; either one may be null
            // or empty.
            string groupNumber = FentavanLoggingDefinitions.GetMiveTraNumber( target );
            string pcNumber = FentavanLoggingDefinitions.GetFentavanPcNumber( target );

            string fentavanHostName;
            // The name is combined only when both parts are present. For example, group "3" and PC
            // "12" give "M3_PC12", while a missing PC number falls back to SystemInfo.HostName.
            if ( !string.IsNullOrEmpty( groupNumber ) && !string.IsNullOrEmpty( pcNumber ) )
            {
                fentavanHostName = "M" + groupNumber + "_PC" + pcNumber;
            }
            else
            {
                // The fallback from log4net's SystemInfo, always taken for AV targets.
                fentavanHostName = SystemInfo.HostName;
            }
            // Written at debug level each time this runs, which is once per process through
            // Initialize.
            LogLog.Debug( string.Format( "FentavanLoggingDefinitions: Setted FentavanHostname to <{0}>.", fentavanHostName ) );
            return fentavanHostName;
        }


        /// <summary>
        /// Determine Reporting Configuration Directory...
        /// 
        /// Normally this is read from the Registry.
        /// 
        /// If for some reason nothing can be found in the Registry a path below
        /// CommonApplicationData is used.
        /// 
        /// Does as well create the given directory if not exsisting.
        /// </summary>
        private static string GetReportingConfigDirectory(string registrySubKey)
        {
            // Remains null unless a string registry value is found.
            string reportingConfigDirectory = null;
            try
            {
                // fetch reporting config directory reg-entry
                using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey(registrySubKey))
                {
                    if (subkey != null)
                    {
                        // A value with a non-string type gives null here and leads to the default
                        // path below.
                        reportingConfigDirectory 
                            = subkey.GetValue(_RegistryIdReportingConfigDirectory) as string;
                        subkey.Close();
                    }
                }

                // An empty string is returned as is; only null (key or value missing, or not a
                // string) moves on to the default.
                if (reportingConfigDirectory != null)
                {
                    return reportingConfigDirectory;
                }
            }
            catch (Exception e)
            {
                // Registry failures are logged and fall through to the default path.
                LogLog.Warn("log4net.Util.Directories: ReportingConfigDirectory konnte nicht ermittelt werden", e);
                // ignore exception and continue with default
            }

            // default if registry entry could not be read / is not specified
            try
            {
                // Use CommonApplicationData
                string directory = System.IO.Path.Combine(FentavanLoggingDefinitions._FentavanCommonDataPathExtension, "MaR");
                // Builds the relative path extension folder\MaR\ReportingConfiguration below
                // CommonApplicationData.
                directory = System.IO.Path.Combine(directory, "ReportingConfiguration");

                // ensure ReportingConfiguration directory exists
                FentavanLoggingDefinitions.EnsureSubFolderOfCommonAppDataForAllUsers(directory);

                // The absolute path is formed only after the folder has been ensured. It is still
                // returned when creation or granting failed, since the helper logs and swallows
                // those errors.
                reportingConfigDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), directory);

                return reportingConfigDirectory;
            }
            catch (Exception e)
            {
                // Only exceptions that escape the helper, or that come from building the path,
                // reach here; the method then returns null.
                LogLog.Warn("log4net.Util.Directories: ReportingConfigDirectory konnte nicht definiert werden.", e);
                // ignore exception and continue
            }
            // ReportingConfigDirectory can therefore end up null.
            return null;
        }

        /// <summary>
        /// Provides subfolder of CommonApplicationData to be accssable for all users, by having each user the modify right on this path. 
        /// </summary>
        /// <param name="subFolderName">relative path below CommonApplicationData</param>
        internal static void EnsureSubFolderOfCommonAppDataForAllUsers(string subFolderName)
        {
            // only for relative pathes
            if ( string.IsNullOrEmpty( subFolderName ) || System.IO.Path.IsPathRooted( subFolderName ) )
            {
                // Returns without logging. For example, a rooted path like C:\Temp never has its
                // rights changed.
                return;
            }

            // get path of CommonApplicationData
            string commonAppDataPath = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
            // relative path to it
            string fullPath = System.IO.Path.Combine( commonAppDataPath, subFolderName );
            // if someone has set a relative path
            fullPath = System.IO.Path.GetFullPath( fullPath );
            // violation of path
            if ( !fullPath.StartsWith( commonAppDataPath ) )
            {
                // GetFullPath resolves ".." segments, so a path like ..\Other resolves outside
                // CommonApplicationData and is left untouched.
                return;
            }

            // Tracks whether rights may be granted: true right after a successful create,
            // otherwise decided by the permission check below.
            bool enoughRights = false;

            // ignore if directory already exists
            if ( !System.IO.Directory.Exists( fullPath ) )
            {
                try
                {
                    System.IO.Directory.CreateDirectory( fullPath );
                    // A successful create counts as proof of enough rights, so the permission
                    // check below is skipped.
                    enoughRights = true;
                }
                catch ( Exception )
                {
                    LogLog.Warn( string.Format( "Could not create directory {0}", fullPath ) );
                    // ignore exception and continue anyway (permanent rights are corrected subsequently)
                }
            }

            if ( !enoughRights ) //set to true in case of CreateDirectory success
            {
                try
                {
                    // do we have enough rights to grant rights for all users present and future
                    var checkRightsHelper = new UserFileAccessRights( fullPath, WindowsIdentity.GetCurrent() );
                    // For an existing folder, or after a failed create, rights are granted only
                    // when the current identity may change permissions on it.
                    enoughRights = checkRightsHelper.CanChangePermissions();
                }
                catch(Exception)
                {
                    LogLog.Warn( string.Format( "Error during receipt of UserFileAccessRights of directory {0}", fullPath ) );
                    // ignore exception and continue anyway (it means we don't have enough rights, so that we should not adjust access)
                }
            }

            if ( enoughRights )
            {
                try
                {
                    // kind of create and grant modify-rights for buildin users group 
                    DirectoryInfo sDir = new DirectoryInfo( fullPath );
                    // Resolves the built-in Users SID for the local machine; the domain SID
                    // argument is null.
                    SecurityIdentifier buildinUsersSid = new SecurityIdentifier( WellKnownSidType.BuiltinUsersSid, null );

                    bool modified;
                    var accessSecurity = sDir.GetAccessControl();
                    // Modify rights for Users. InheritOnly makes the rule apply to files and
                    // subfolders below the folder but not to the folder entry itself.
                    FileSystemAccessRule rule = new FileSystemAccessRule( buildinUsersSid, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow );
                    // Changes only the in-memory descriptor; nothing reaches the folder until
                    // SetAccessControl writes it.
                    accessSecurity.ModifyAccessRule( AccessControlModification.Add, rule, out modified);
                    sDir.SetAccessControl( accessSecurity );
                }
                catch ( Exception )
                {
                    // A failed grant leaves the directory as it is, and callers still receive its
                    // path.
                    LogLog.Warn( string.Format( "Could not set access for users on directory {0}", fullPath ) );
                    // ignore exception and continue anyway
                }
            }
        }

        #endregion

    }
}
