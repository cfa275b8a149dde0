/*
 * Holds the state shared by every tree entry: the parent link, confirmation flags and display
 * properties (text, icon, tooltip, tag, diagnose info). Each setter stores the value and raises a
 * change notification, even when the value is unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using MiveTra.Base.UI;

namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  public class BaseNode : NotifyPropertyChangedBase, IGeneralProperties, IConfirm
  {
    #region Constructor

    /// <summary>
    /// Only the parent link is stored here; adding the entry to the parent's Items is left to the
    /// Node and ParameterLine constructors.
    /// </summary>
    public BaseNode(Node parent)
    {
      Parent = parent;
      Confirmed = false;
      IsConfirmAllowed = true;
    }

    #endregion

    #region Properties

    private Node _Parent;
    public Node Parent
    {
      get { return _Parent; }
      set
      {
        _Parent = value;
        RaisePropertyChanged(() => Parent);
      }
    }

    /// <summary>
    /// Counts ancestors by following Parent links until null, so a root returns 0 and an entry
    /// under a parent and grandparent returns 2.
    /// </summary>
    internal int GetDepth()
    {
      var depth = 0;
      var parent = Parent;
      while (parent != null)
      {
        depth++;
        parent = parent.Parent;
      }
      return depth;
    }

    #endregion

    #region IConfirm Member

    private bool _Confirmed;
    public bool Confirmed
    {
      get { return _Confirmed; }
      set
      {
        _Confirmed = value;
        RaisePropertyChanged(() => Confirmed);
      }
    }

    private bool _IsConfirmAllowed;
    public bool IsConfirmAllowed
    {
      get { return _IsConfirmAllowed; }
      set
      {
        _IsConfirmAllowed = value;
        RaisePropertyChanged(() => IsConfirmAllowed);
      }
    }

    #endregion

    #region IGeneralProperties Member

    private string _Text;
    public string Text
    {
      get { return _Text; }
      set
      {
        _Text = value;
        RaisePropertyChanged(() => Text);
      }
    }

    private Brush _Icon;
    public Brush Icon
    {
      get { return _Icon; }
      set
      {
        _Icon = value;
        RaisePropertyChanged(() => Icon);
      }
    }

    private string _ToolTip;
    public string ToolTip
    {
      get { return _ToolTip; }
      set
      {
        _ToolTip = value;
        RaisePropertyChanged(() => ToolTip);
      }
    }

    private object _Tag;
    public object Tag
    {
      get { return _Tag; }
      set
      {
        _Tag = value;
        RaisePropertyChanged(() => Tag);
      }
    }

    private object _DiagnoseInfo;
    public object DiagnoseInfo
    {
      get { return _DiagnoseInfo; }
      set
      {
        _DiagnoseInfo = value;
        RaisePropertyChanged(() => DiagnoseInfo);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns Text as it is, so an entry whose Text was never set yields null.
    /// </summary>
    public override string ToString()
    {
      return Text;
    }

    #endregion
  }
}
