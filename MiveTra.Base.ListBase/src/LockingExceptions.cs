/*
 * Defines two serializable exceptions for lock failures; only LockingException also carries a
 * TryLockResult. GetObjectData writes that result under the key "LockResult" and the protected
 * constructor reads it back, so both must use the same key. Message appends the result to any base
 * message.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace MiveTra.Base.ListBase
{
	/// <summary>
	/// LockingConflictException.
	/// </summary>
	[Serializable]
	public class LockingConflictException : Exception
	{
		public LockingConflictException()
		{
		}

		public LockingConflictException(string message)
			: base(message)
		{
		}

		public LockingConflictException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected LockingConflictException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// LockingException.
	/// </summary>
	[Serializable]
	public class LockingException : Exception
	{
		/// <summary>
		/// Constructors other than the TryLockResult one leave this at the type's default value.
		/// </summary>
		readonly TryLockResult _LockResult;

		public LockingException()
		{
		}

		public LockingException(TryLockResult lockResult)
		{
			_LockResult = lockResult;
		}

		public LockingException(string message)
			: base(message)
		{
		}

		public LockingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected LockingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The key must match the one written in GetObjectData, or deserialization fails to
			// find the value.
			_LockResult = (TryLockResult)info.GetValue("LockResult", typeof(TryLockResult));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("LockResult", _LockResult, typeof(TryLockResult));
		}

		public override string Message
		{
			get
			{
				// For a result R, an empty base message gives "Lock failed: 'R'", while "Save"
				// gives "Save: Lock failed: 'R'".
				if (string.IsNullOrEmpty(base.Message))
					return string.Format(CultureInfo.InvariantCulture, "Lock failed: '{0}'", _LockResult);
				return string.Format(CultureInfo.InvariantCulture, "{0}: Lock failed: '{1}'", base.Message, _LockResult);
			}
		}
	}
}
