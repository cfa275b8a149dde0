/*
 * Messages for row locking. An internal ActionData request carries a locking action, the target
 * row ids, a force flag and the culture name. The result types report overall success or per-row
 * failures with the lock holder. Failure text comes from LocalizedLockingResult, which formats its
 * localized text, or else its key, as a template filled with the row id and the lock holder's
 * details.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace MiveTra.Base.ListBase
{
  [Serializable]
  internal class InternalListLockingData : ActionData
  {
    #region Fields

    private readonly List<long> _Ids;

    #endregion

    #region Constructors

    /// <summary>
    /// With no culture given, the current thread's UI culture name is recorded at construction.
    /// Null ids become an empty list, so Ids is never null.
    /// </summary>
    public InternalListLockingData(
      InternalLockingAction action, IEnumerable<long> ids = null, bool force = false, CultureInfo culture = null)
      : base()
    {
      if (culture == null) CultureName = Thread.CurrentThread.CurrentUICulture.Name;
      else CultureName = culture.Name;
      Action = action;
      if (ids != null) _Ids = new List<long>(ids);
      else _Ids = new List<long>();
      Force = force;
    }

    #endregion

    #region Properties

    public InternalLockingAction Action { get; set; }
    public bool Force { get; set; }
    public IEnumerable<long> Ids { get { return _Ids; } }
    public TryLockResult TryLockResult { get; set; }
    public string CultureName { get; set; }

    #endregion
  }

  [Serializable]
  public class TryLockResult
  {
    private readonly List<TryLockResultRowInfo> _RowInformation;

    public TryLockResult(bool success, IEnumerable<TryLockResultRowInfo> rowInformation = null)
    {
      Success = success;
      // The row information is copied, and an empty list replaces null, so RowInformation is never
      // null.
      if (rowInformation != null) _RowInformation = new List<TryLockResultRowInfo>(rowInformation);
      else _RowInformation = new List<TryLockResultRowInfo>();
    }

    public bool Success { get; private set; }
    public IEnumerable<TryLockResultRowInfo> RowInformation { get { return _RowInformation; } }

    /// <summary>
    /// Success prints "Ok"; a failure with two rows prints "FAILED: " followed by each row's text
    /// with no separator.
    /// </summary>
    public override string ToString()
    {
      if (Success) return "Ok";
      var sb = new System.Text.StringBuilder("FAILED: ");
      foreach (var item in _RowInformation) sb.Append(item);
      return sb.ToString();
    }
  }

  [Serializable]
  public class TryLockResultRowInfo
  {
    public long Id { get; set; }
    public LocalizedLockingResult LocalizedResult { get; set; }
    public IClientInfo LockedBy { get; set; }
    public Object Tag { get; set; }

    /// <summary>
    /// Without a localized result, the default object text (the type name) is returned.
    /// </summary>
    public override string ToString()
    {
      if (LocalizedResult != null) return LocalizedResult.ToString();
      return base.ToString();
    }
  }

  [Serializable]
  public class LocalizedLockingResult : LocalizedObjectBase
  {
    // ReSharper disable InconsistentNaming
    private static readonly Logging.ILogger _Logger = Logging.LogManager.GetLogger(typeof(LocalizedLockingResult));
    // ReSharper restore InconsistentNaming      
    
    public LocalizedLockingResult(string key, long rowId, IClientInfo lockedBy)
    {
      Key = key;
      RowId = rowId;
      LockedBy = lockedBy;
    }
    public string Key { get; set; }
    public string LocalizedText { get; set; }
    public long RowId { get; set; }
    public IClientInfo LockedBy { get; set; }       

    /// <summary>
    /// LocalizedText wins over Key as the template. {0} is the row id and {1} to {3} are the
    /// holder's host, process and client id, which are empty without LockedBy. For example, "Row
    /// {0} locked by {1}" with RowId 5 and host "pc1" gives "Row 5 locked by pc1". A template that
    /// fails to format is logged as a warning, and the default text is returned.
    /// </summary>
    public override string ToString()
    {
      string txt = Key;
      if (!String.IsNullOrEmpty(LocalizedText)) txt = LocalizedText;
      if (String.IsNullOrEmpty(txt)) return base.ToString();
      try
      {
        if (LockedBy != null) return String.Format(Thread.CurrentThread.CurrentUICulture, txt, RowId, LockedBy.ClientHostName, LockedBy.ClientProcessName, LockedBy.ClientId);
        return String.Format(Thread.CurrentThread.CurrentUICulture, txt, RowId, String.Empty, String.Empty, String.Empty);
      }
      catch (Exception ex)
      {
        _Logger.Warn(new object[] { txt, RowId, LockedBy }, ex);
      }
      return base.ToString();
    }
  }
}
