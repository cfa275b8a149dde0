namespace MiveTra.Base.Communication.Items.Browse {
    /// <summary>
    /// This class is the base class for all <see cref="ItemInfo"/> and <see cref="NodeInfo"/>
    /// </summary>
    public abstract class ItemNodeBase {
        /// <summary>
        /// overridden to provide the less useful <see cref="FullItemName"/>
        /// </summary>
        /// <returns>returns <see cref="FullItemName"/></returns>
        public override string ToString() {
            // May return null when the derived class never set FullItemName, so callers that
            // format nodes must tolerate a null string.
            return FullItemName;
        }

        /// <summary>
        /// This property holds the last part (separated by '.') of an <see cref="ItemInfo"/>'s <see cref="FullItemName"/>
        /// </summary>
        public string LocalName { get; protected set; }

        /// <summary>
        /// This property holds the <see cref="ItemInfo"/>'s name used for adressing. If <see cref="ItemInfo.PhysicalAddress"/> is null or empty,
        /// this name is used for data manipulation.
        /// In the case of a tree <see cref="NodeInfo"/> this property holds the name of the node.
        /// </summary>
        public string FullItemName { get; protected set; }

        /// <summary>
        /// protected default c'tor in order to allow derived classes that can be actually instantiated
        /// </summary>
        protected ItemNodeBase(){}
    }
}
