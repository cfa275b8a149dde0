using System;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base
{
    /// <summary>
    /// Specifies if an option is required, or must be unique.
    /// Required means that the command-line MUST contain that
    /// option. Unique indicates that the option must only be
    /// specified once.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Der Benutzer soll hier keine Kombinationen angeben können, nur hier im Enum wird dies verwendet")]
    public enum CommandLineArgumentType
    {
        /// <summary>
        /// The option may not be present more than once, and is optional.
        /// This is the default.
        /// </summary>
        AtMostOnce = 0x00,
        /// <summary>
        /// The option is required, and must be present.
        /// </summary>
        Required = 0x01,
        /// <summary>
        /// The option may not be present more than once.
        /// </summary>
        Unique = 0x02,
        /// <summary>
        /// The option may be present more than once.
        /// </summary>
        Multiple = 0x04,
        /// <summary>
        /// The option may be present more than once.
        /// </summary>
        MultipleUnique = Multiple | Unique,
        /// <summary>
        /// The option is optional; the same as <see cref="AtMostOnce"/>.
        /// </summary>
        Optional = AtMostOnce
    }

    /// <summary>
    /// Enum field to define the environment of the device
    /// </summary>
    public enum TargetMode
    {
		/// <summary>
		/// The PC V2 operator interface
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
		PcV2 = 0,
        /// <summary>
        /// The AV operator interface
        /// </summary>
        AV = 1,
        /// <summary>
        /// The developer environment
        /// </summary>
        Developer = 2,
        /// <summary>
        /// The ADK3 environment (never set by <see cref="Path"/>)
        /// </summary>
        ADK3 = 3,
        /// <summary>
        /// The production environment (never set by <see cref="Path"/>)
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        X_Production = 4
    }

    /// <summary>
    /// Enum field to define the environment of the intended window
    /// </summary>
	public enum StartupAppearance
	{
		/// <summary>
		/// Window will be hidden
		/// </summary>
		Hidden = 0,

		/// <summary>
		/// Window will be shown
		/// </summary>
		Normal = 1,

		/// <summary>
		/// Window will be shown maximized
		/// </summary>
		Maximized = 2,
	}

	/// <summary>
	/// A delegate used to report a command-line error.
	/// A default implementation of this delegate displays
	/// the message in a message box, titled "Command Line Error".
	/// </summary>
	public delegate void CommandLineErrorReporter(string message);
}
