/*
 * A single editable value in the tree: its text, desired value, unit of measure and item
 * designation, plus the column it belongs to and its confirmation mode and state. Every setter
 * stores the value and raises a change notification, even when nothing changed. Unlike BaseNode,
 * it has no parent link and no Confirmed flag, so confirmation is tracked through ConfirmState
 * instead.
 */
using System.Diagnostics.CodeAnalysis;
using MiveTra.Base.UI;

namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  public class Parameter : NotifyPropertyChangedBase, IGeneralProperties, IConfirm
  {
    #region Constructor

    /// <summary>
    /// Text, Tag, UnitOfMeasure and ItemDesignation start as empty strings, and Tag holds a string
    /// until another object is assigned. DesiredValue, ToolTip, DiagnoseInfo and Column stay null
    /// until they are set.
    /// </summary>
    public Parameter()
    {
      IsConfirmAllowed = true;
      ConfirmMode = ConfirmModeType.Standard;
      ConfirmState = ConfirmStateType.NotConfirmed;

      Text = string.Empty;
      Tag = string.Empty;
      UnitOfMeasure = string.Empty;
      ItemDesignation = string.Empty;
    }

    #endregion

    #region Properties

    private Column _Column;
    /// <summary>
    /// The assigned Column instance is stored by reference, so a change to that Column's Text or
    /// Icon raises its own notification, not this property's.
    /// </summary>
    public Column Column
    {
      get { return _Column; }
      set
      {
        _Column = value;
        RaisePropertyChanged(() => Column);
      }
    }

    private ConfirmModeType _ConfirmMode;
    public ConfirmModeType ConfirmMode
    {
      get { return _ConfirmMode; }
      set
      {
        _ConfirmMode = value;
        RaisePropertyChanged(() => ConfirmMode);
      }
    }

    private ConfirmStateType _ConfirmState;
    /// <summary>
    /// A new parameter starts as NotConfirmed in Standard mode, and nothing here moves it to
    /// another state.
    /// </summary>
    public ConfirmStateType ConfirmState
    {
      get { return _ConfirmState; }
      set
      {
        _ConfirmState = value;
        RaisePropertyChanged(() => ConfirmState);
      }
    }

    private string _DesiredValue;
    /// <summary>
    /// DesiredValue has no default and is not checked, so bindings can see null before the first
    /// assignment.
    /// </summary>
    public string DesiredValue
    {
      get { return _DesiredValue; }
      set
      {
        _DesiredValue = value;
        RaisePropertyChanged(() => DesiredValue);
      }
    }

    private string _UnitOfMeasure;
    public string UnitOfMeasure
    {
      get { return _UnitOfMeasure; }
      set
      {
        _UnitOfMeasure = value;
        RaisePropertyChanged(() => UnitOfMeasure);
      }
    }

    private string _ItemDesignation;
    public string ItemDesignation
    {
      get { return _ItemDesignation; }
      set
      {
        _ItemDesignation = value;
        RaisePropertyChanged(() => ItemDesignation);
      }
    }
    
    #endregion

    #region IConfirm Member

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
  }
}
