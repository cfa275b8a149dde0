using System;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.UI
{
  /// <summary>
  /// IValidationCommand that delegates to a function given at construction, with an optional
  /// constant hint.
  /// </summary>
  public class RelayValidationCommand : NotifyPropertyChangedBase, IValidationCommand
  {
    /// <summary>
    /// Exactly one of the two functions is set by the constructors; the other stays null.
    /// </summary>
    private readonly Func<object, object, ValidationResult> _ValidateFunction;

    
    private readonly Func<object, object, object, ValidationResult> _ValidateFunctionExtended;

    private string _DisplayHint;


    /// <summary>
    /// Constructor for a RelayValidationCommand object with validation logic.
    /// Validation logic expects the new value and the old value of the property
    /// </summary>
    /// <param name="validationFunction">Function to check</param>
    [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
    public RelayValidationCommand(Func<object, object, ValidationResult> validationFunction)
    {
      _ValidateFunction = validationFunction;
    }

    /// <summary>
    /// Constructor for a RelayValidationCommand object with validation logic.
    /// Validation logic expects the new value and the old value of the property
    /// </summary>
    /// <param name="validationFunction">Function to check</param>
    /// <param name="displayHint">Constant text to display</param>
    [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
    public RelayValidationCommand(Func<object, object, ValidationResult> validationFunction, string displayHint) :
      this (validationFunction)
    {
      DisplayHint = displayHint;
    }


    /// <summary>
    /// Constructor for a RelayValidationCommand object with validation logic (with extended signature).
    /// Validation logic expects the new value and the old value of the property
    /// </summary>
    /// <param name="validationFunction">Function to check</param>
    [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
    public RelayValidationCommand(Func<object, object, object, ValidationResult> validationFunction)
    {
      _ValidateFunctionExtended = validationFunction;
    }

    /// <summary>
    /// Constructor for a RelayValidationCommand object with validation logic (with extended signature).
    /// Validation logic expects the new value and the old value of the property
    /// </summary>
    /// <param name="validationFunction">Function to check</param>
    /// <param name="displayHint">Constant text to display</param>
    [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
    public RelayValidationCommand(Func<object, object, object, ValidationResult> validationFunction, string displayHint) :
      this(validationFunction)
    {
      DisplayHint = displayHint;
    }
    #region Implementation of IValidationCommand

    /// <summary>
    /// Validate given new value
    /// </summary>
    /// <param name="value">New value</param>
    /// <param name="originalValue">Old value</param>
    /// <param name="validateParameter">Extended validation parameter</param>
    /// <returns></returns>
    public ValidationResult Validate(object value, object originalValue, object validateParameter)
    {
      // The two-argument function takes precedence, and with it validateParameter is ignored.
      if (_ValidateFunction != null)
      {
        return _ValidateFunction(value, originalValue);
      }
      if (_ValidateFunctionExtended != null)
      {
        return _ValidateFunctionExtended(value, originalValue, validateParameter);
      }
      // Null is returned only if a null function was passed to a constructor.
      return null;
    }

    /// <summary>
    /// IValidation implementation that can be used to assign a constant text (hint) that is e.g. displayed aside of the input field.
    /// </summary>
    public string DisplayHint
    {
      get { return _DisplayHint; }
      set
      {
         _DisplayHint = value;
        // Raised on every set, even when the value does not change.
        RaisePropertyChanged(() => DisplayHint);
      }
    }

    #endregion
  }
}
