using System;

namespace MiveTra.Connectors.Framework
{
	/// <summary>
	/// Event args for the external view changed event.
	/// </summary>
	public class CurrentViewChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The view being switched to; handlers may set Canceled to stop the switch.
		/// </summary>
		public ExternalView View { get; set;}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="CurrentViewChangedEventArgs"/> is canceled.
		/// </summary>
		/// <value><c>true</c> if canceled; otherwise, <c>false</c>.</value>
        public bool Canceled { get; set; }
	}
}
