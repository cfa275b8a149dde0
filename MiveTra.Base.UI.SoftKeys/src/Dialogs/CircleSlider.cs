using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using MiveTra.Base.UI.Themes.Resources;
using MiveTra.Base.UI.Helpers;
using System.Windows.Controls.Primitives;

namespace MiveTra.Base.UI.SoftKeys.Dialogs
{
    /// <summary>
    /// Interaction logic for CircleSlider.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal partial class CircleSlider
    {
        private readonly UIElement _BaseControl;

        private bool _PopupIsInitialized;
        private double _MinimumValue = -100000;
        private double _MaximumValue = 100000;
        private double _NumericValue;
        private double _Step = 0.001;
        private int _DecimalPlaces;
        private bool _EnterClick;

        /// <summary>
        /// CancelButtonClick Routed Event
        /// </summary>
        public static readonly RoutedEvent CancelButtonClickEvent = EventManager.RegisterRoutedEvent("CancelButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CircleSlider));

        /// <summary>
        /// Occurs when [cancel button click].
        /// </summary>
        public event RoutedEventHandler CancelButtonClick
        {
            add { AddHandler(CancelButtonClickEvent, value); }
            remove { RemoveHandler(CancelButtonClickEvent, value); }
        }

        /// <summary>
        /// EnterButtonClick Routed Event
        /// </summary>
        public static readonly RoutedEvent EnterButtonClickEvent = 
            EventManager.RegisterRoutedEvent("EnterButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CircleSlider));

        /// <summary>
        /// Occurs when [enter button click].
        /// </summary>
        public event RoutedEventHandler EnterButtonClick
        {
            add { AddHandler(EnterButtonClickEvent, value); }
            remove { RemoveHandler(EnterButtonClickEvent, value); }
        }

        /// <summary>
        /// SliderValueChanged Routed Event
        /// </summary>
        public static readonly RoutedEvent SliderValueChangedEvent =
            EventManager.RegisterRoutedEvent("SliderValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CircleSlider));

        /// <summary>
        /// Occurs when [slider value changed].
        /// </summary>
        public event RoutedEventHandler SliderValueChanged
        {
            add { AddHandler(SliderValueChangedEvent, value); }
            remove { RemoveHandler(SliderValueChangedEvent, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircleSlider"/> class.
        /// </summary>
        public CircleSlider(UIElement baseControl)
        {
            InitializeComponent();
            // Scales about the middle of the 280x280 control, so the dial shrinks toward its
            // center.
            theTransform.CenterX = 140;
            theTransform.CenterY = 140;
            _BaseControl = baseControl;
            // Set before OnValueChanged so the hook is hidden for the starting value. Callers that
            // set InitialValue later must call OnValueChanged again.
            InitialValue = 0;
            _EnterClick = false;
            OnValueChanged();
        }

        /// <summary>
        /// Gets or sets the initial value.
        /// </summary>
        /// <value>The initial value.</value>
        public double InitialValue { get; set; }

        /// <summary>
        /// Gets or sets the numeric value.
        /// </summary>
        /// <value>The numeric value.</value>
        public double NumericValue 
        {
            get { return _NumericValue; }
            set 
            {
                _NumericValue = value;
                WriteStringValue();
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public double MinimumValue 
        {
            get 
            {
                return _MinimumValue;
            }
            set
            {
                _MinimumValue = value;
                OnMinMaxValueChanged();
            }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public double MaximumValue
        {
            get
            {
                return _MaximumValue;
            }
            set
            {
                _MaximumValue = value;
                OnMinMaxValueChanged();
            }
        }

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        /// <value>The step.</value>
        public double Step
        {
            get
            {
                return _Step;
            }
            set
            {
                _Step = value;
            }
        }

        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        /// <value>The decimal places.</value>
        public int DecimalPlaces
        {
            get
            {
                return _DecimalPlaces;
            }
            set
            {
                _DecimalPlaces = value;
                WriteStringValue();
            }
        }

        /// <summary>
        /// Occurs when animation completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void StoryCompleted(object sender, EventArgs e)
        {
            // The storyboard is shared by Enter and Escape. _EnterClick, set just before
            // StartScaleDown, decides which event is raised after the shrink ends.
            if (_EnterClick)
            {
                RaiseEvent(new RoutedEventArgs(EnterButtonClickEvent));
            }
            else
            {
                RaiseEvent(new RoutedEventArgs(CancelButtonClickEvent));
            }
            // close all currently open SoftkKeys controls
            SoftKeyGlobal.SoftKeyCurrentControlsOpen.Clear();             
        }

        /// <summary>
        /// Starts the scale animation.
        /// </summary>
        private void StartScaleDown()
        {
            // If the storyboard resource is not found, no animation runs, so neither Enter nor
            // Cancel is raised.
            Storyboard sb = (Storyboard)TryFindResource("StoryboardScaleDown");
            if (sb != null)
            {
                sb.Begin(this);
            }
        }

        /// <summary>
        /// Writes the string value.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Windows.Controls.TextBlock.set_Text(System.String)")]
        private void WriteStringValue()
        {
            // Builds a fixed-point format such as "{0:F2}" from DecimalPlaces. A negative count
            // makes the format string invalid.
            string formatter = "{0:F" + _DecimalPlaces.ToString(Language.GetEquivalentCulture()) + "}";            
            tbValue.Text = string.Format(Language.GetEquivalentCulture(), formatter, _NumericValue);
        }

        /// <summary>
        /// Handles the Closed event of the parent popup.
        /// </summary>
        /// <param name="o">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>        
        private void PopupClosed(object o, EventArgs e)
        {
            var p = o as Popup;
            if (p != null)
            {
                // Unhooks itself so that a reused popup does not raise the event twice.
                p.Closed -= new EventHandler(PopupClosed);
            }

            // close all currently open SoftkKeys controls
            SoftKeyGlobal.SoftKeyCurrentControlsOpen.Clear(); 

            // Closing the popup from outside is reported as Enter, not Cancel, so the current
            // value is kept.
            RaiseEvent(new RoutedEventArgs(EnterButtonClickEvent));
        }

        /// <summary>
        /// Forces the popup has focus.
        /// </summary>
        private void ForcePopupHasFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Focus();
            }            

            // The popup Closed handler is attached only once, on the first visibility change,
            // because Parent is the popup only after the control has been placed in it.
            if (_PopupIsInitialized)
            {
                return;
            }  
          
            var popup = Parent as Popup;
            if (popup != null)
            {
                popup.Closed += new EventHandler(PopupClosed);
            }       
         
            _PopupIsInitialized = true;            
        }

        /// <summary>
        /// Called when value changed.
        /// </summary>
        public void OnValueChanged()
        {         
            // check for min or max
            if (NumericValue < MinimumValue)
            {
                NumericValue = MinimumValue;
            }
            if (NumericValue > MaximumValue)
            {
                NumericValue = MaximumValue;
            }

            // Snaps to a multiple of Step after clamping, then holds a result past a limit at that
            // limit, for example Minimum 0, Maximum 11 and Step 3 keeps 11. Step 0 gives NaN.
            NumericValue = Math.Round(NumericValue / Step) * Step;
            NumericValue = Math.Max(MinimumValue, Math.Min(MaximumValue, NumericValue));

            // Maps the value range onto a 270 degree sweep, so reqAngle runs from 0 at the minimum
            // to 270 at the maximum. Example: Minimum 0 and Maximum 540 give a factor of 2, so a
            // value of 270 draws at 135 degrees. Equal limits make the factor zero.
            double factor = (MaximumValue - MinimumValue) / 270;
            double curVal = NumericValue - MinimumValue;
            double reqAngle = Convert.ToDouble(curVal / factor);

            // The pointer triangle starts at 45 degrees in the XAML, so the same 45 degree offset
            // is added here to keep it on the arc end.
            TriangleRotation.Angle = reqAngle + 45;

            RotateTransform rt = new RotateTransform();
            rt.Angle = reqAngle;
            rt.CenterY = 140;
            rt.CenterX = 140;
            // These two points are the arc ends on the outer radius 94 and the inner radius 80 at
            // the zero position, the same StartPoint and LineSegment point as in the XAML.
            // Rotating them by reqAngle about the center (140,140) gives the current end of the
            // filled band.
            Point currentPoint = rt.Transform(new Point(73.531, 206.468));
            Point currentPoint1 = rt.Transform(new Point(83.431, 196.568));

            Figure.StartPoint = currentPoint;
            PathSegmentCollection segments = Figure.Segments;
            // Expects the XAML figure of outer arc, connecting line and inner arc. If the figure
            // has any other shape, only StartPoint moves.
            if (segments.Count == 3)
            {
                ArcSegment StartSegment = segments[0] as ArcSegment;
                ArcSegment EndSegment = segments[2] as ArcSegment;
                if (EndSegment != null)
                {
                    EndSegment.Point = currentPoint1;
                    if (StartSegment != null)
                    {
                        // An arc past 180 degrees must be drawn as the large arc, or WPF picks the
                        // short way round and the band flips.
                        if (reqAngle > 180)
                        {
                            StartSegment.IsLargeArc = true;
                            EndSegment.IsLargeArc = true;
                        }
                        else
                        {
                            StartSegment.IsLargeArc = false;
                            EndSegment.IsLargeArc = false;
                        }
                    }
                }
            }

            // The hook brush is shown only while the value differs from InitialValue. The
            // comparison is exact on doubles, after rounding to Step.
            if (NumericValue != InitialValue)
            {
                hookImage.Fill = FindResource(InternalKeys.HookChanged) as DrawingBrush;            
            }
            else
            {
                hookImage.Fill = null;                
            }

            RaiseEvent(new RoutedEventArgs(SliderValueChangedEvent));
        }        

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // focus on the control
            Focus();

            // make sure the control has the focus
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(ForcePopupHasFocus);

            // prepare the parent control to not get the mouse key events
            SoftKeyGlobal.SoftKeyCurrentControlsOpen.Add(_BaseControl);
            SoftKeyGlobal.SoftKeyCurrentControlsOpen.Add(this);
        }

        /// <summary>
        /// Called when min max changed.
        /// </summary>
        private void OnMinMaxValueChanged()
        {
            // Splits the range into six equal parts for the seven scale labels, which sit 45
            // degrees apart over the 270 degree sweep. Example: 0 to 60 gives 0, 10, 20, 30, 40,
            // 50, 60. The inner labels are floored, but the end labels are shown unrounded.
            double diff = (MaximumValue - MinimumValue) / 6;
            tbValueE0.Text = _MinimumValue.ToString(Language.GetEquivalentCulture());
            tbValueE1.Text = Math.Floor(MinimumValue + diff).ToString(Language.GetEquivalentCulture());
            tbValueE2.Text = Math.Floor(MinimumValue + (diff * 2)).ToString(Language.GetEquivalentCulture());
            tbValueE3.Text = Math.Floor(MinimumValue + (diff * 3)).ToString(Language.GetEquivalentCulture());
            tbValueE4.Text = Math.Floor(MinimumValue + (diff * 4)).ToString(Language.GetEquivalentCulture());
            tbValueE5.Text = Math.Floor(MinimumValue + (diff * 5)).ToString(Language.GetEquivalentCulture());
            tbValueE6.Text = _MaximumValue.ToString(Language.GetEquivalentCulture());
            // Re-clamps and redraws the current value against the new limits. Setting the minimum
            // and the maximum one after another clamps twice, so the order can matter.
            OnValueChanged();
        }
        
        /// <summary>
        /// Called when [mouse left button down].
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            popupPressedEllipse.Visibility = Visibility.Visible;
            popupPressedBorderEllipse.Visibility = Visibility.Visible;
            focusEllipse.Visibility = Visibility.Hidden;
            // Passes a null sender so the press position is applied at once, as if the mouse had
            // moved.
            OnMouseMove(null, e);
        }

        /// <summary>
        /// Called when [mouse left button up].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            popupPressedEllipse.Visibility = Visibility.Hidden;
            popupPressedBorderEllipse.Visibility = Visibility.Hidden;
            focusEllipse.Visibility = Visibility.Visible;        
            // Width and Height are 280 in the XAML. Convert.ToInt16 throws if they are NaN or too
            // large.
            int top = Convert.ToInt16(Width);
            int right = Convert.ToInt16(Height);
            Point position = e.GetPosition(this);

            // The release counts as Enter only inside an 80x80 square around the center, the same
            // area as the center button.
            if (position.X > (top / 2) - 40 && position.X < (top / 2) + 40 && position.Y > (right / 2) - 40 && position.Y < (right / 2) + 40)
            {      
                _EnterClick = true;
                StartScaleDown();                                   
            }                    
        }

        /// <summary>
        /// Occurs when [mouse move].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (ReferenceEquals(e, null) || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point position = e.GetPosition(this);
            position.X -= 140;
            position.Y -= 140;
            double raduis = Math.Sqrt(position.X * position.X + position.Y * position.Y);
            // Only presses on the ring between radius 60 and 150 change the value. The center
            // button and far corners are ignored.
            if (raduis > 60 && raduis < 150)
            {
                // Atan2(X, Y) with the arguments swapped measures the angle from straight down,
                // which is positive in screen Y. The value 315 - current turns that into 0 at the
                // lower left scale end, rising clockwise to 270 at the lower right. Example: a
                // press straight up gives 180, then 315 - 180 = 135, the middle of the scale.
                double angle = Math.Atan2(position.X, position.Y);
                double current = (angle * 180) / Math.PI;
                if (current < 0)
                {
                    current += 360;
                }
                current = 315 - current;

                double factor = (MaximumValue - MinimumValue) / 270;
                // Values from the 90 degree gap at the bottom fall outside the limits here and are
                // clamped by OnValueChanged.
                NumericValue = MinimumValue + (current * factor);                
                OnValueChanged();
            }            
        }

        /// <summary>
        /// Handles the KeyDown event of the window control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }             
            switch (e.Key)
            {
                case Key.Left:
                    // Only the stored value changes here. The clamp, step rounding and redraw are
                    // done once by OnValueChanged below, and any other key just redraws.
                    NumericValue -= Step;
                    break;
                case Key.Right:
                    NumericValue += Step;
                    break;                
                case Key.PageUp:
                    NumericValue += (Step * 10);
                    break;
                case Key.PageDown:
                    NumericValue -= (Step * 10);
                    break;                
                default:
                    break;
            }
            OnValueChanged();
        }      

        /// <summary>
        /// Handles the KeyUp event of the window control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }            
            switch (e.Key)
            {                
                // Home, End, Escape and Enter act on key release rather than key press.
                case Key.Home:
                    NumericValue = MinimumValue;
                    OnValueChanged();
                    break;
                case Key.End:
                    NumericValue = MaximumValue;
                    OnValueChanged();
                    break;
                case Key.Escape:
                    e.Handled = true;
                    _EnterClick = false;
                    StartScaleDown();
                    break;
                case Key.Enter:
                    e.Handled = true;
                    _EnterClick = true;
                    StartScaleDown();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the Click event of the SliderOkClick control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void SliderOkClick(object sender, RoutedEventArgs e)
        {
            _EnterClick = true;
            StartScaleDown();
        }
    }
}
