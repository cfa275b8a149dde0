/*
 * Attribute that stamps a service contract interface with a major and minor version, once per
 * interface. The values are set only through the constructor and are read-only afterwards.
 */
using System;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Declares a version for a ServiceContract interface.
	/// </summary>
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
	public sealed class InterfaceVersionAttribute : Attribute {
		/// <summary>
		/// Initializes a new instance of the <see cref="InterfaceVersionAttribute"/> class.
		/// </summary>
		/// <param name="major">The major.</param>
		/// <param name="minor">The minor.</param>
		public InterfaceVersionAttribute(int major, int minor) {
			// No range check is made, so negative or zero versions are stored unchanged.
			Major = major;
			Minor = minor;
		}

		/// <summary>
		/// Gets the major version.
		/// </summary>
		/// <value>
		/// The major version.
		/// </value>
		public int Major { get; private set; }

		/// <summary>
		/// Gets the minor version.
		/// </summary>
		/// <value>
		/// The minor version.
		/// </value>
		public int Minor { get; private set; }
	}

}
