using System.Collections.Generic;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// A namespace of dynamic privileges.
    /// </summary>
    public class DynamicNamespace : BaseDynamicPrivilege
    {
        public DynamicNamespace()
        {
            Children = new List<BaseDynamicPrivilege>();
        }

        /// <summary>
        /// The privileges and namespaces below this namespace.
        /// </summary>
        public IEnumerable<BaseDynamicPrivilege> Children { get; set; }
    }
}
