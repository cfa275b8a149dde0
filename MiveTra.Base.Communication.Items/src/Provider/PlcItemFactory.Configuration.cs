using System;
using System.Collections.Generic;

using MiveTra.Base.Communication.Items.Config;

namespace MiveTra.Base.Communication.Items.Provider
{
	internal sealed partial class PlcItemFactory
	{
		 /// <summary>
		 /// Hands the driver settings of the configuration and the additional settings to the factory and
		 /// listens to its connection state. Runs inside the activation context.
		 /// </summary>
		 private void ConfigurePif(PlcItemFactoryBase configuration, IDictionary<PlcItemFactoryConfiguration, String> additionalConfiguration, PlcItemFactoryComLib.Factory pif)
		 {
			 pif.ConnectionStateChanged += PifConnectionStateChanged;

			 // The obsolete DAIS settings are passed on only where they are set; their ids follow the
			 // PlcItemFactoryConfiguration values.
			 var settings = new List<KeyValuePair<int, string>>
				 {
					new KeyValuePair<int, string>(100, configuration.OrbOptions),
					new KeyValuePair<int, string>(101, configuration.OrbTimeout),
					new KeyValuePair<int, string>(102, configuration.Tracing)
				 };
			 if (additionalConfiguration != null)
			 {
				 foreach (var setting in additionalConfiguration)
					 settings.Add(new KeyValuePair<int, string>((int)setting.Key, setting.Value));
			 }

			 foreach (var setting in settings)
			 {
				 if (!String.IsNullOrEmpty(setting.Value))
					 pif.setConfiguration(setting.Key, setting.Value);
			 }
		 }
	}
}
