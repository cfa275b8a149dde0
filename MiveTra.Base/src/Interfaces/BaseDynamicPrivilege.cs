using System.Collections.Generic;
using System.Globalization;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Base of a dynamic privilege and of a namespace of dynamic privileges.
    /// </summary>
    public abstract class BaseDynamicPrivilege
    {
        protected BaseDynamicPrivilege()
        {
            Names = new Dictionary<CultureInfo, string>();
            Descriptions = new Dictionary<CultureInfo, string>();
        }

        /// <summary>
        /// Id of the privilege; the id of a child starts with the id of its namespace and a dot.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The names per language.
        /// </summary>
        public IDictionary<CultureInfo, string> Names { get; set; }

        /// <summary>
        /// The descriptions per language.
        /// </summary>
        public IDictionary<CultureInfo, string> Descriptions { get; set; }
    }
}
