using System;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Timeouts of the bindings of <see cref="ServiceHostHelper"/>; <see cref="TimeSpan.Zero"/> keeps the WCF default.
	/// </summary>
	public class BindingTimeouts {
		/// <summary>
		/// Gets or sets the inactivity timeout of the reliable session.
		/// </summary>
		public TimeSpan InactivityTimeout { get; set; }

		/// <summary>
		/// Gets or sets the open timeout.
		/// </summary>
		public TimeSpan OpenTimeout { get; set; }

		/// <summary>
		/// Gets or sets the send timeout.
		/// </summary>
		public TimeSpan SendTimeout { get; set; }

		/// <summary>
		/// Gets or sets the close timeout.
		/// </summary>
		public TimeSpan CloseTimeout { get; set; }

		/// <summary>
		/// Gets the WCF default timeouts.
		/// </summary>
		public static BindingTimeouts WcfDefaultTimeouts {
			get { return new BindingTimeouts(); }
		}

		/// <summary>
		/// Gets short timeouts for clients, so that an offline server is noticed quickly.
		/// </summary>
		public static BindingTimeouts ShortTimeouts {
			get {
				return new BindingTimeouts {
					InactivityTimeout = TimeSpan.FromSeconds(30),
					OpenTimeout = TimeSpan.FromSeconds(5),
					SendTimeout = TimeSpan.FromSeconds(10),
					CloseTimeout = TimeSpan.FromSeconds(5)
				};
			}
		}

		/// <summary>
		/// Gets the timeouts for hosts: sessions of idle clients are kept for a long time.
		/// </summary>
		public static BindingTimeouts HostTimeouts {
			get {
				return new BindingTimeouts {
					InactivityTimeout = TimeSpan.FromDays(1)
				};
			}
		}
	}
}
