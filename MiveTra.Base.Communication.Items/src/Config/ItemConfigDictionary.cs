using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Represents dictionary of <see cref="ItemConfigItem"/> indexed by item ids including non-case sensitive string comparison.
    /// </summary>
    [Serializable]
    public class ItemConfigDictionary : Dictionary<string, ItemConfigItem> {
        /// <summary>
        /// C'Tor
        /// </summary>
        public ItemConfigDictionary()
            : base(StringComparer.OrdinalIgnoreCase) {
        }

        /// <summary>
        /// Serialization constructor. The case-insensitive comparer is restored by the base class
        /// from the stored data.
        /// </summary>
        protected ItemConfigDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
