namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// A dynamic privilege.
    /// </summary>
    public class DynamicPrivilege : BaseDynamicPrivilege
    {
        /// <summary>
        /// The security level needed for the privilege.
        /// </summary>
        public int SecurityLevel { get; set; }

        /// <summary>
        /// The lowest security level the privilege may be changed to; null if it may not be changed.
        /// </summary>
        public int? MinSecurityLevelChange { get; set; }
    }
}
