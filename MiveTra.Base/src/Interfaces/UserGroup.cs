using System.Globalization;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Base for user groups. Id is publicly settable, while SecurityLevel is set only by derived
    /// classes.
    /// </summary>
    public abstract class UserGroup
    {
        /// <summary>
        /// Id of this UserGroup
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// SecurityLevel ... 
        /// </summary>
        public int SecurityLevel { get; protected set; }

        /// <summary>
        /// For debugging, development
        /// </summary>
        /// <returns>textual representation of UserGroup info</returns>
        public override string ToString()
        {
            // Invariant culture gives the same text on every machine, e.g. "Id=3,
            // SecurityLevel=2".
            return string.Format(CultureInfo.InvariantCulture, "Id={0}, SecurityLevel={1}", Id, SecurityLevel);
        }

    }
}
