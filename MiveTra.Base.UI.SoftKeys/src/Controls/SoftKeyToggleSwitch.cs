/*
 * A switch-style soft key whose only state of its own is a bindable IsChecked flag, false by
 * default. Its look comes from the default style registered for this type in the static
 * constructor.
 */
namespace MiveTra.Base.UI.SoftKeys.Controls
{
    using System.Windows;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A small ToggleSwitch
    /// </summary>
    public class SoftKeyToggleSwitch : SoftKeyButtonBase
    {
        #region constructor
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to override Metadata")]
        static SoftKeyToggleSwitch()
        {
            // Makes the theme use the style keyed to SoftKeyToggleSwitch instead of the base
            // button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SoftKeyToggleSwitch), new FrameworkPropertyMetadata(typeof(SoftKeyToggleSwitch)));
        }

        #endregion constructor

        #region dependency properties

        #region IsChecked

        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(SoftKeyToggleSwitch), new UIPropertyMetadata(false));

        /// <summary>
        /// defines the control checked or not
        /// </summary>
        [Category("MiveTra")]
        [Description("defines the control checked or not")]
        public bool IsChecked
        {
            // The value lives in the dependency property system, so styles, triggers and bindings
            // can read and set it.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        #endregion IsChecked

        #endregion dependency properties
    }
}
