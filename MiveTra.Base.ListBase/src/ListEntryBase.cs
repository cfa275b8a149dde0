using System;
using System.Collections.Generic;
using System.Threading;
#if !NET_CF
using SystemEx = System;
#endif

namespace MiveTra.Base.ListBase
{
	[Serializable]
	public class ListEntryBase : ICloneable, IListServerEntryBase
	{
		private static long _LastId;
		private IDictionary<string, object> _AdditionalParameters;

		protected internal static long NextId()
		{
#if !NET_CF
			var id = Interlocked.Increment(ref _LastId);
#else
			long id;
			lock(locker) {
				id = ++_LastId;
			}
#endif
			return id;
		}

		protected ListEntryBase()
		{
			Id = NextId();
#if NET_CF
			_AdditionalParameters = new Dictionary<string, object>();
#endif
		}

		[Parameter(IsReadOnly = true)]
		public long Id
		{
			get;
			set;
		}

		public IDictionary<string, object> AdditionalParameters
		{
			get
			{
				if(_AdditionalParameters == null)
				{
					_AdditionalParameters =
						new Dictionary<string, object>(
#if !NET_CF 						
						StringComparer.OrdinalIgnoreCase
#endif						
						);
				}
				return _AdditionalParameters;
			}
		}

		public IClientInfo LockedBy
		{
			get;
			set;
		}

		public Object Clone()
		{
			var data = Contracts.Serializer.Serialize(this);
			return Contracts.Serializer.Deserialize(data);
		}
	}
}
