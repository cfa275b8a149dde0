using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.ListBase
{
	[Serializable]
	public class LocalizedEnumInfo : LocalizedObjectBase
	{
		public LocalizedEnumInfo(ParameterEnumConfig config)
		{
			if(config == null)
				throw new ArgumentNullException("config");

			ParameterName = config.Name;
#if NET20 || NET_CF
			var s = new List<LocalizedEnumInfoEntry>();
			foreach(var item in config.SelectionValues)
			{
				s.Add(new LocalizedEnumInfoEntry() { Value = item });
			}
			Values = s.ToArray();
#else
			Values = config.SelectionValues.Cast<object>().Select(p => new LocalizedEnumInfoEntry() { Value = p }).ToArray();
#endif
		}

		public string ParameterName { get; private set; }

		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Wie soll dass denn sonst gehen? Oder Alternativen?")]
        public IEnumerable<LocalizedEnumInfoEntry> Values { get; private set; }
	}

	[Serializable]
	public class LocalizedEnumInfoEntry
	{
		public Object Value { get; set; }

		public string LocalizedText { get; set; }

		public Object Tag { get; set; }
	}
}
