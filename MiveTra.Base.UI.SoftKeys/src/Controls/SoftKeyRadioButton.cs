/*
 * Internal radio button subclass that adds one internal ShowPressed flag, defaulting to false, and
 * uses its own theme style. Nothing in this class sets the flag.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    internal class SoftKeyRadioButton : MiveTra.Base.UI.Controls.RadioButton
    {
        #region IsEnableProperty

        /// <summary>
        /// Assigned in the static constructor rather than inline, so it is registered before the
        /// style key metadata is overridden there.
        /// </summary>
        internal static readonly DependencyProperty ShowPressedProperty;

        #endregion IsEnableProperty

        #region Construktors and stuff

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to override Metadata")]
        static SoftKeyRadioButton()
        {
            ShowPressedProperty = DependencyProperty.Register("ShowPressed",
                                                                   typeof(bool),
                                                                   typeof(SoftKeyRadioButton),
                                                                   new UIPropertyMetadata(false));
            // Makes WPF look up the theme style keyed to this type rather than the base radio
            // button's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SoftKeyRadioButton), new FrameworkPropertyMetadata(typeof(SoftKeyRadioButton)));
        }

        #endregion Construktors and stuff

        #region Public properties

        #region ShowPressed

        /// <summary>
        /// Internal only, so it is readable and settable from this assembly's code and styles, not
        /// by outside callers.
        /// </summary>
        [Category("MiveTra")]
        [Description("Flag only for Use in RadioboxButton to simulate IsPressed")]
        internal bool ShowPressed
        {
            get
            {
                return (bool)GetValue(ShowPressedProperty);
            }
            set
            {
                SetValue(ShowPressedProperty, value);
            }
        }
        #endregion ShowPressed

        #endregion Public properties
    }
}
