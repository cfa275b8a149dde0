using log4net.Core;
using log4net.Repository;
using log4net.Util;
using log4net.Util.TypeConverters;

namespace log4net
{
	/// <summary>
	/// This Fentavan specific class is providing global properties which will be convertet to upper case chars.
	/// </summary>
	/// <seealso cref="log4net.Util.FentavanGlobalContextProperties"/>
	public sealed class FentavanGlobalContext
	{
		/// <summary>
		/// The property <c>Properties</c> provides a <c>FentavanGlobalContextProperties</c>
		/// instance.
		/// </summary>
		/// <value>
		/// The <c>FentavanGlobalContextProperties</c> of this context.
		/// </value>
		public static FentavanGlobalContextProperties Properties
		{
			get { return s_properties; }
		}

		/// <summary>
		/// Private constructor. The class is only a holder for the static Properties.
		/// </summary>
		private FentavanGlobalContext()
		{
		}

		// The log4net Global Context has no thread affinity. Therefore it can
		// have only a single instance.
		private static readonly FentavanGlobalContextProperties s_properties;

		/// <summary>
		/// The single properties instance is created once by the static constructor. It stores
		/// nothing itself and forwards every call to GlobalContext.Properties.
		/// </summary>
		static FentavanGlobalContext()
        {
			s_properties = new FentavanGlobalContextProperties();
		}
	}
}
