using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.ListBase.Server;
#if !NET_CF
using SystemEx = System;
#endif

namespace MiveTra.Base.ListBase
{
	[Serializable]
	public class ListConfig
	{
		internal ListConfig(IListServerInternal list)
		{
			Name = list.Name;
            ParameterConfig = list.ParameterConfig.ToArray();
#if NET20 || NET_CF
			var tmp = new List<ViewConfig>();
			foreach(var item in list.Views)
			{
				tmp.Add(item);
			}
			Views = tmp.AsReadOnly();
#else
			Views = list.Views.ToArray();
#endif
			EntryType = list.TransferEntryType;
            LockingMode = list.LockingMode;
		}

		public String Name
		{
			get;
			private set;
		}

		public Type EntryType
		{
			get;
			private set;
		}

		public IEnumerable<ParameterConfigBase> ParameterConfig
		{
			get;
			private set;
		}

		public IEnumerable<ViewConfig> Views
		{
			get;
			private set;
		}

        public ServerLockingMode LockingMode
        {
            get;
            set;
        }
	}

	[Serializable]
	public class ListConfigCollection : List<ListConfig>
	{
		public ListConfigCollection()
		{
		}

		public ListConfigCollection(IEnumerable<ListConfig> collection)
			: base(collection)
		{
		}
	}
}
