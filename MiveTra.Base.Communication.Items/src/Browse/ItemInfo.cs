using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MiveTra.Base.Communication.Items.Browse {
    /// <summary>
    /// Holds information to reference an item and inspect it's elementary type
    /// </summary>
    public abstract class ItemInfo : ItemNodeBase {
        #region public Properties

        /// <summary>
        /// Holds the name used to get an identifier that can be used
        /// in a DAIS Get or Set operation. This name might differ from
        /// the logical tree by inclusion of the destinations IP address and so on
        /// </summary>
        public string PhysicalAddress { get; protected set; }

        /// <summary>
        /// Engineering unit of the item
        /// </summary>
        /// <remarks>DAIS DL_EngineeringUnit tag. For further information refer to DAIS documentation</remarks>
        public string EngineeringUnit { get; protected set; }

        /// <summary>
        /// Weakly typed representation of the minimal value of the item, eg "-1" or "0xfff"
        /// </summary>
        /// <remarks>DAIS DL_MinValue tag. For further information refer to DAIS documentation</remarks>
        public string MinValue { get; protected set; }

        /// <summary>
        /// Weakly typed representation of the maximal value of the item, eg "1.23" or "0xff"
        /// </summary>
        /// <remarks>DAIS DL_MaxValue tag. For further information refer to DAIS documentation</remarks>
        public string MaxValue { get; protected set; }

        /// <summary>
        /// Weakly typed representation of the item's default value, eg "4203"
        /// </summary>
        /// <remarks>DAIS DL_DefaultValue tag. For further information refer to DAIS documentation</remarks>
        public string DefaultValue { get; protected set; }

        /// <summary>
        /// Access rights the current user context has to the item
        /// </summary>
        public AccessRights AccessRight { get; protected set; }

        /// <summary>
        /// The <see cref="Type"/> of the item if done by virtue of inspecting the DAIS TypeDescriptor
        /// </summary>
        public Type NativeDataType { get; protected set; }

        /// <summary>
        /// Holds the maximum length of elements the Jobs serialiuser will accept
        /// </summary>
        public uint MaximalLength { get; protected set; }

        /// <summary>
        /// Holds the max # of element in DAIS Items that have arrays (at the moment variable length unawarely hard-coded inside DAIS Server)
        /// </summary>
        public uint CountElements { get; protected set; }

        #endregion

        /// <summary>
        /// default constructor that does nothing. <see cref="ItemInfo"/> is abstract. This is just
        /// to allow later, derived types to be constructive
        /// </summary>
        protected ItemInfo() {}
    }
}
