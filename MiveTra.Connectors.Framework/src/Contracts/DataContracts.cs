/*
 * Defines the data contracts exchanged by framework and startup services: request and result types
 * for machine and soft key state, process shutdown, log off and termination, user and privilege
 * queries, view navigation and registration. Each type maps to a named element in one of two
 * contract namespaces. Most derive from ExtensibleDataHelper; the two state results do not. The
 * privilege types form a tree: DynamicNamespace nodes hold children typed as the abstract
 * BaseDynamicPrivilege, which the serializer resolves to concrete types through the KnownType list
 * on that base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

using MiveTra.Base.Services;

namespace MiveTra.Connectors.Framework.Contracts
{
    #region SoftKeyStatesResult

    /// <summary>
    /// Its DataMember attributes give no Name, so each property's own name is its wire name, and
    /// renaming a property changes the contract.
    /// </summary>
    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "SoftKeyStatesResult")]
    public class SoftKeyStatesResult
    {
        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public MachineDeviceState State { get; set; }
    }

    #endregion

    #region MachineStateResult

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "MachineStateResult")]
    public class MachineStateResult
    {
        [DataMember]
        public MachineDeviceState State { get; set; }
    }

    #endregion

    #region ProcessRequest

    [DataContract(Namespace = "http://www.mivetra.com/services/startup", Name = "ProcessRequest")]
    public class ProcessRequest: ExtensibleDataHelper
    {
        /// <summary>
        /// Carried as a signed Int32 here, while RegisterRequest and GetStartupViewRequest send
        /// process ids as UInt32.
        /// </summary>
        [DataMember(Name = "ProcessId")]
        public Int32 ProcessId { get; set; }
    }

    #endregion

    #region ShutdownRequest

    [DataContract(Namespace = "http://www.mivetra.com/services/startup", Name = "ShutdownRequest")]
    public class ShutdownRequest: ExtensibleDataHelper
    {
        [DataMember(Name = "Force")]
        public Boolean Force { get; set; }

        [DataMember(Name = "SectionShutdown")]
        public Boolean SectionShutdown { get; set; }
    }

    #endregion

    #region LogOffRequest

    [DataContract(Namespace = "http://www.mivetra.com/services/startup", Name = "LogOffRequest")]
    public class LogOffRequest: ExtensibleDataHelper
    {
        [DataMember(Name = "Force")]
        public Boolean Force { get; set; }

        [DataMember(Name = "SectionLogOff")]
        public Boolean SectionLogOff { get; set; }
    }

    #endregion

    #region TerminateRequest

    /// <summary>
    /// Has no members of its own, so the request is identified by its contract name alone.
    /// </summary>
    [DataContract(Namespace = "http://www.mivetra.com/services/startup", Name = "TerminateRequest")]
    public class TerminateRequest : ExtensibleDataHelper
    {
    }

    #endregion

    #region Search (and Settings related contracts)

    #region UserInfo

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "UserInfo")]
    public class UserInfo : ExtensibleDataHelper
    {
        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "UserGroup")]
        public UserGroup UserGroup { get; set; }
    }

    #endregion

    #region UserGroup

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "UserGroup")]
    public class UserGroup : ExtensibleDataHelper
    {
        [DataMember(Name = "Id")]
        public Int32 Id { get; set; }

        [DataMember(Name = "SecurityLevel")]
        public Int32 SecurityLevel { get; set; }
    }

    #endregion

    #region PrivilegeRequest

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "PrivilegeRequest")]
    public class PrivilegeRequest : ExtensibleDataHelper
    {
        [DataMember(Name = "AssemblyNamespace")]
        public String AssemblyNamespace { get; set; }

        [DataMember(Name = "PrivilegeId")]
        public String PrivilegeId { get; set; }
    }

    #endregion

    #region PrivilegeResult

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "PrivilegeResult")]
    public class PrivilegeResult : ExtensibleDataHelper
    {
        [DataMember(Name = "AssemblyNamespace")]
        public String AssemblyNamespace { get; set; }

        [DataMember(Name = "PrivilegeId")]
        public String PrivilegeId { get; set; }

        [DataMember(Name = "Allowed")]
        public Boolean Allowed { get; set; }
    }

    #endregion
    #region DynamicPrivilegeRequest

    /// <summary>
    /// Without these KnownType entries, a DynamicPrivilege or DynamicNamespace sent where a
    /// BaseDynamicPrivilege is declared, as in Children, could not be serialized or resolved when
    /// read.
    /// </summary>
    [KnownType(typeof(DynamicPrivilege))]
    [KnownType(typeof(DynamicNamespace))]
    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "BaseDynamicPrivilege")]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification="Serialization has to work with WCF...")]
    public abstract class BaseDynamicPrivilege : ExtensibleDataHelper
    {
        [DataMember(Name = "Id")]
        public String Id { get; set; }

        /// <summary>
        /// Created on first read through Names, not in a constructor. The DataContractSerializer
        /// runs neither constructors nor field initializers when it creates objects, so this field
        /// starts as null.
        /// </summary>
        private Dictionary<string, String> _Names;

        [DataMember(Name = "Names")]
        public Dictionary<string, String> Names
        {
            // The first read creates a case-insensitive ordinal dictionary, so keys "Ab" and "aB"
            // address one entry, and adding both throws ArgumentException. With no setter, callers
            // fill the dictionary through this getter and cannot replace it.
            get { return _Names ?? (_Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); }
        }

        private Dictionary<string, String> _Descriptions;

        [DataMember(Name = "Descriptions")]
        public Dictionary<string, String> Descriptions
        {
            // Lazily created like Names and with the same case-insensitive ordinal key comparison.
            get { return _Descriptions ?? (_Descriptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); }
        }
    }
    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "DynamicNamespace")]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification="Serialization has to work with WCF...")]
    public class DynamicNamespace : BaseDynamicPrivilege
    {
        /// <summary>
        /// Items may be DynamicPrivilege leaves or nested DynamicNamespace nodes, which allows a
        /// tree of any depth. The property can be null when nothing was assigned or received.
        /// </summary>
        [DataMember(Name = "Children")]
        public IEnumerable<BaseDynamicPrivilege> Children { get; set; }
    }

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "DynamicPrivilege")]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification="Serialization has to work with WCF...")]
    public class DynamicPrivilege : BaseDynamicPrivilege
    {
        [DataMember(Name = "SecurityLevel")]
        public Int32 SecurityLevel { get; set; }

        /// <summary>
        /// Nullable, so an unset value travels as absent or nil rather than as 0, which stays a
        /// real level distinct from no value.
        /// </summary>
        [DataMember(Name = "MinSecurityLevelChange")]
        public Int32? MinSecurityLevelChange { get; set; }
    }
    #endregion

    #endregion

    #region ViewItem (Viewmanager related contracts)

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "ViewItem")]
    public class ViewItem : ExtensibleDataHelper
    {
        [DataMember(Name = "Id")]
        public String Id { get; set; }

        [DataMember(Name = "ParentId")]
        public String ParentId { get; set; }
        /// <summary>
        /// Excluded from serialization, so a ViewItem read from the wire keeps ProcessId at 0 until
        /// local code sets it.
        /// </summary>
        [IgnoreDataMember]
        public UInt32 ProcessId { get; set; }

        [DataMember(Name = "State")]
        public ViewState State { get; set; }

        [DataMember(Name = "ConfigArguments")]
        public String ConfigArguments { get; set; }

        [DataMember(Name = "Parameters")]
        public String Parameters { get; set; }

        /// <summary>
        /// Sent as its own flag, so a view can be deactivated while keeping the rest of its State
        /// value.
        /// </summary>
        [DataMember(Name = "IsDeactivated")]
        public Boolean IsDeactivated { get; set; }
    }

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "ViewNavigateItem")]
    public class ViewNavigateItem : ExtensibleDataHelper
    {
        [DataMember(Name = "Id")]
        public String Id { get; set; }

        [DataMember(Name = "Parameters")]
        public String Parameters { get; set; }
    }

    #endregion

    #region RegisterRequest

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "RegisterRequest")]
    public class RegisterRequest : ExtensibleDataHelper
    {
        [DataMember(Name = "ParentId")]
        public String ParentId { get; set; }

        [DataMember(Name = "ProcessId")]
        public UInt32 ProcessId { get; set; }
    }

    #endregion

    #region GetStartupViewRequest

    [DataContract(Namespace = "http://www.mivetra.com/services/framework", Name = "GetStartupViewRequest")]
    public class GetStartupViewRequest : ExtensibleDataHelper
    {
        [DataMember(Name = "ParentId")]
        public String ParentId { get; set; }

        [DataMember(Name = "ProcessId")]
        public UInt32 ProcessId { get; set; }
    }

    #endregion

}
