/*
 * Checks a caller's tree of dynamic namespaces and privileges, converts it into contract types,
 * and sends it to the user-management service through a client proxy. The same proxy also carries
 * requests to remove namespaces. The proxy is created or injected, then initialized, in the
 * constructor, and both service methods share it. Each request goes through TryCall with
 * callXTimes set to 3, and onClientProxyFault turns a proxy fault into a false result. All checks
 * run in ConvertHierarchy before anything is sent, so a bad tree throws ArgumentException and the
 * service sees nothing.
 */
using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Connectors.Framework.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using BaseDynamicPrivilege = MiveTra.Base.Interfaces.BaseDynamicPrivilege;
using DynamicNamespace = MiveTra.Base.Interfaces.DynamicNamespace;
using DynamicPrivilege = MiveTra.Base.Interfaces.DynamicPrivilege;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// This client will deliver changes in dynamic privileges to the framework, which will deliver these changes to the clients
    /// </summary>
    public sealed class DynamicPrivilegesClient : IDynamicPrivileges, IDisposable, IUserManagementCallback
    {
        #region Fields
        //---------------------------------------------------------------------
        const int _MinSecurityLevel = 0;
        /// <summary>
        /// Together with the check in ConvertHierarchy, valid security levels are 1 through 6,
        /// because a level equal to _MinSecurityLevel is rejected by the &lt;= test.
        /// </summary>
        const int _MaxSecurityLevel = 6;
        /// <summary>
        /// Assigned once in the constructor and set to null by Dispose, so a second Dispose does
        /// nothing.
        /// </summary>
        IClientProxy<IUserManagement> _ClientProxy;
        static readonly ILogger _Logger = LogManager.GetLogger(typeof(DynamicPrivilegesClient));
        #endregion


        #region Ctor
        //---------------------------------------------------------------------
        /// <summary>
        /// Construct a client to deliver changes in dynamic privileges
        /// </summary>
        public DynamicPrivilegesClient()
            : this(clientProxy: null)
        {
        }

        internal DynamicPrivilegesClient(IClientProxy<IUserManagement> clientProxy)
        {
            // A proxy built here gets this instance as its callback target, so service callbacks
            // arrive at UserChanged. Init runs before any TryCall can use the proxy.
            _ClientProxy = clientProxy ?? new ClientProxy<IUserManagement>(_Logger, this);
            _ClientProxy.Init();
        }
        #endregion


        #region Methods
        //---------------------------------------------------------------------
        /// <summary>
        /// Remove existing privileges and namespaces and register new once.
        /// If a privilege is already registered it will be overwritten.
        /// If a privilege of a namespace that already contains a parent-namespace is registered
        /// the parent namespaces will be implicit removed.
        /// Be aware that the description of a privilege must comply with the FTP standard (RFC 2640 page 29)
        /// This means it can only be internationalized with the least formatting.
        /// For example an HTML tag will be removed or replaced by whitespaces.
        /// </summary>
        /// <param name="dynamicNamespaces">All namespaces of dynamic privileges of this service with the privileges</param>
        public bool UpdateDynamicPrivileges(IEnumerable<DynamicNamespace> dynamicNamespaces)
        {
            // An empty sequence gets past this check but then fails in ConvertHierarchy as an
            // empty root group.
            if (dynamicNamespaces == null) throw new ArgumentNullException("dynamicNamespaces");

            // The whole tree is converted and checked before the remote call, so a bad entry at
            // any depth stops the update completely.
            var convertedNamespaces = ConvertHierarchy(dynamicNamespaces, parentName: null);


            // OfType keeps only namespaces from the root list. Plain privileges given at root
            // level are still checked but are never sent.
            var response = _ClientProxy.TryCall(
                p => { p.UpdateDynamicPrivileges(convertedNamespaces.OfType<MiveTra.Connectors.Framework.Contracts.DynamicNamespace>()); return true; },
                onClientProxyFault: () => false,
                callXTimes: 3);

            if (response)
                _Logger.Info("The framework received the request UpdateDynamicPrivileges");
            else
                _Logger.Error("The framework failed to receive the request UpdateDynamicPrivileges");

            return response;
        }

        /// <summary>
        /// Recurses once per namespace level, and parentName is null only for the root list. An
        /// item that is neither a DynamicNamespace nor a DynamicPrivilege converts to nothing, but
        /// it still counts in the duplicate check.
        /// </summary>
        private static IEnumerable<MiveTra.Connectors.Framework.Contracts.BaseDynamicPrivilege> ConvertHierarchy(IEnumerable<BaseDynamicPrivilege> basePrivileges, string parentName)
        {
            var convertedPrivilegesNamespaces = new List<MiveTra.Connectors.Framework.Contracts.BaseDynamicPrivilege>();

            // A namespace whose Children is null or empty fails here during recursion. The message
            // names that namespace's id as the group.
            if (basePrivileges == null || !basePrivileges.Any())
            {
                _Logger.ErrorFormat("Empty namespace for the group {0} is not allowed", parentName ?? "root");
                throw new ArgumentException("Empty namespace for the group " + (parentName ?? "root") + " is not allowed");
            }

            //Check for duplicates
            var duplicateBasePrivileges = from i in basePrivileges
                                          group i by i.Id into g
                                          where g.Count() > 1
                                          select g.Key;

            // Ids are compared only among siblings and with default string equality, so "A.x" and
            // "A.X" are not treated as duplicates. The prefix check below ignores case.
            if (duplicateBasePrivileges.Any())
            {
                _Logger.ErrorFormat("Can't add a duplicate privilege-namespace or privilege id: {0}", duplicateBasePrivileges.First());
                throw new ArgumentException("Can't add a duplicate privilege-namespace or privilege id: " + duplicateBasePrivileges.First());
            }

            //Convert privileges and check if namespace matches super-privilege
            foreach (var privilege in basePrivileges)
            {
                //For dynamic namespaces the parent is very important
                var nsPrivilege = privilege as DynamicNamespace;
                if (nsPrivilege != null)
                {
                    var newBasePrivilege = new MiveTra.Connectors.Framework.Contracts.DynamicNamespace();

                    // Runs before the prefix check, so an empty id throws from CopyBaseArguments
                    // first.
                    CopyBaseArguments(nsPrivilege, newBasePrivilege);

                    // Only namespaces below the root are checked. For example, with parent
                    // "Reports", the id "reports.Daily" passes because case is ignored, while
                    // "ReportsDaily" fails because the dot is required.
                    if (!string.IsNullOrEmpty(parentName) && !nsPrivilege.Id.StartsWith(parentName + ".", StringComparison.OrdinalIgnoreCase))
                    {
                        _Logger.ErrorFormat("The namespace {0} should start with {1}", nsPrivilege.Id, parentName);
                        throw new ArgumentException("The namespace " + nsPrivilege.Id + " should start with " + parentName);
                    }

                    //Hierarchical, add childs
                    newBasePrivilege.Children = ConvertHierarchy(nsPrivilege.Children, nsPrivilege.Id);
                    // The namespace is added only after its whole subtree has converted, so a
                    // failure deep in the tree leaves no partial result.
                    convertedPrivilegesNamespaces.Add(newBasePrivilege);
                }

                var privilegeItem = privilege as DynamicPrivilege;
                // Privileges get no prefix check against parentName; only their security levels
                // are checked.
                if (privilegeItem != null)
                {
                    var newBasePrivilege = new MiveTra.Connectors.Framework.Contracts.DynamicPrivilege();
                    CopyBaseArguments(privilegeItem, newBasePrivilege);

                    // For example, levels 0 and 7 throw, while 1 and 6 pass.
                    if (privilegeItem.SecurityLevel <= _MinSecurityLevel || privilegeItem.SecurityLevel > _MaxSecurityLevel)
                    {
                        _Logger.ErrorFormat("Only security levels between {0} and {1} are possible for privilege {2}", _MinSecurityLevel, _MaxSecurityLevel, privilegeItem.Id);
                        throw new ArgumentException("Only security levels between " + _MinSecurityLevel + " and " + _MaxSecurityLevel + " are possible");
                    }
                    newBasePrivilege.SecurityLevel = privilegeItem.SecurityLevel;

                    // Checked only when the value is set. With SecurityLevel 3, values 3 through 6
                    // pass and 2 throws. A null value is copied through unchanged.
                    if (privilegeItem.MinSecurityLevelChange.HasValue && (privilegeItem.MinSecurityLevelChange < privilegeItem.SecurityLevel || privilegeItem.MinSecurityLevelChange > _MaxSecurityLevel))
                    {
                        _Logger.ErrorFormat("Only a min-security-level-change between {0} and {1} is possible for privilege {2}", privilegeItem.SecurityLevel, _MaxSecurityLevel, privilegeItem.Id);
                        throw new ArgumentException("Only a min-security-level-change between " + privilegeItem.SecurityLevel + " and " + _MaxSecurityLevel + " is possible for privilege " + privilegeItem.Id);
                    }
                    newBasePrivilege.MinSecurityLevelChange = privilegeItem.MinSecurityLevelChange;

                    convertedPrivilegesNamespaces.Add(newBasePrivilege);
                }
            }

            return convertedPrivilegesNamespaces;
        }

        private static void CopyBaseArguments(BaseDynamicPrivilege source, MiveTra.Connectors.Framework.Contracts.BaseDynamicPrivilege destination)
        {
            // The id is required for both namespaces and privileges, and Names must not be null.
            if (string.IsNullOrEmpty(source.Id)) throw new ArgumentException("A empty id of a privilege or namespace is not possible");
            destination.Id = source.Id;

            if (source.Names == null) throw new ArgumentException("A empty name of a privilege or namespace is not possible");
            // Name and description keys are copied using their Name property, not the key objects
            // themselves.
            foreach (var item in source.Names)
                destination.Names.Add(item.Key.Name, item.Value);

            foreach (var item in source.Descriptions)
                destination.Descriptions.Add(item.Key.Name, item.Value);
        }


        /// <summary>
        /// All dynamic privileges are removed and only the stored ones from the configuration stay
        /// Use this method carefully
        /// </summary>
        public bool RemoveDynamicPrivileges(IEnumerable<string> privilegeNamespaces)
        {
            // Only null is rejected. The namespace strings are passed to the service unchecked,
            // and an empty sequence is still sent.
            if (privilegeNamespaces == null) throw new ArgumentNullException("privilegeNamespaces");

            // Same call pattern as UpdateDynamicPrivileges: the lambda returns true only if the
            // service call finishes, and a proxy fault gives false.
            var response = _ClientProxy.TryCall(
                p => { p.RemoveDynamicPrivileges(privilegeNamespaces); return true; },
                onClientProxyFault: () => false,
                callXTimes: 3);

            if (response)
                _Logger.Info("The framework received the request RemoveDynamicPrivileges");
            else
                _Logger.Error("The framework failed to receive the request RemoveDynamicPrivileges");

            return response;
        }
        #endregion


        #region Private
        //---------------------------------------------------------------------
        /// <summary>
        /// Release
        /// </summary>
        public void Dispose()
        {
            // The class has no finalizer, so disposing is always true in practice.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ClientProxy != null)
                {
                    // Releases the proxy's resources. Neither public method checks for disposal,
                    // so they must not be called afterwards.
                    _ClientProxy.Dispose();
                    _ClientProxy = null;
                }
            }
        }
        #endregion


        /// <summary>
        /// The proxy was built with this instance as its callback target, so any UserChanged
        /// notification from the service throws here.
        /// </summary>
        void IUserManagementCallback.UserChanged()
        {
            throw new NotSupportedException();
        }
    }
}
