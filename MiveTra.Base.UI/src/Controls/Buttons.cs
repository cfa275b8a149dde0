using System.Windows;
using System.Windows.Media;

namespace MiveTra.Base.UI.Controls
{
    /// <summary>
    /// Base of the buttons: an image and the rights of the current user.
    /// </summary>
    public class ButtonBase : System.Windows.Controls.Primitives.ButtonBase
    {
        /// <summary>
        /// The rights of the current user. The default is the highest right, so a key is only
        /// restricted when its host sets lower rights (soft keys refuse presses at User and Low).
        /// </summary>
        public static readonly DependencyProperty UserRightsProperty =
            DependencyProperty.Register("UserRights", typeof(UserRight), typeof(ButtonBase), new FrameworkPropertyMetadata(UserRight.Administrator));

        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(Brush), typeof(ButtonBase), new FrameworkPropertyMetadata(null));

        static ButtonBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonBase), new FrameworkPropertyMetadata(typeof(ButtonBase)));
        }

        public UserRight UserRights
        {
            get { return (UserRight)GetValue(UserRightsProperty); }
            set { SetValue(UserRightsProperty, value); }
        }

        public Brush Image
        {
            get { return (Brush)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }

    /// <summary>
    /// A button with an image.
    /// </summary>
    public class ActionButton : System.Windows.Controls.Button
    {
        static ActionButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionButton), new FrameworkPropertyMetadata(typeof(ActionButton)));
        }
    }

    /// <summary>
    /// An action button of the dialogs (styled as ActionButton).
    /// </summary>
    public class ActionButtonExtended : ActionButton
    {
    }

    /// <summary>
    /// A radio button of the theme.
    /// </summary>
    public class RadioButton : System.Windows.Controls.RadioButton
    {
        static RadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButton), new FrameworkPropertyMetadata(typeof(RadioButton)));
        }
    }

    /// <summary>
    /// A check box shown as a button with a label.
    /// </summary>
    public class CheckBoxButton : System.Windows.Controls.CheckBox
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(CheckBoxButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsImageVisibleProperty =
            DependencyProperty.Register("IsImageVisible", typeof(bool), typeof(CheckBoxButton), new FrameworkPropertyMetadata(true));

        static CheckBoxButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxButton), new FrameworkPropertyMetadata(typeof(CheckBoxButton)));
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsImageVisible
        {
            get { return (bool)GetValue(IsImageVisibleProperty); }
            set { SetValue(IsImageVisibleProperty, value); }
        }
    }

    /// <summary>
    /// A button that steps a number up or down by Increment. Click is raised after each step.
    /// </summary>
    public class UpDown : System.Windows.Controls.Primitives.ButtonBase
    {
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue", typeof(double), typeof(UpDown),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(UpDown), new FrameworkPropertyMetadata(1d));

        static UpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(typeof(UpDown)));
        }

        public double NumericValue
        {
            get { return (double)GetValue(NumericValueProperty); }
            set { SetValue(NumericValueProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Steps up in the upper half of the control and down in the lower half.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            bool up = e.GetPosition(this).Y < ActualHeight / 2;
            NumericValue += up ? Increment : -Increment;
            base.OnMouseLeftButtonDown(e);
        }
    }

    /// <summary>
    /// A group box of the theme.
    /// </summary>
    public class GroupBox : System.Windows.Controls.GroupBox
    {
        static GroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupBox), new FrameworkPropertyMetadata(typeof(GroupBox)));
        }
    }

    /// <summary>
    /// A text input field.
    /// </summary>
    public class InputField : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(InputField), new FrameworkPropertyMetadata(null));

        static InputField()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputField), new FrameworkPropertyMetadata(typeof(InputField)));
        }

        /// <summary>
        /// Text shown above the field.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }

    /// <summary>
    /// A separator between function keys.
    /// </summary>
    public class SeparatorFunctionKeys : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(SeparatorFunctionKeys),
                new FrameworkPropertyMetadata(System.Windows.Controls.Orientation.Vertical));

        static SeparatorFunctionKeys()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SeparatorFunctionKeys), new FrameworkPropertyMetadata(typeof(SeparatorFunctionKeys)));
        }

        public System.Windows.Controls.Orientation Orientation
        {
            get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
