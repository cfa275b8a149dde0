/*
 * Shows a numeric value on a round dial and lets the user edit it in a popup dial. Each change of
 * NumericValue, watched through a property descriptor between Loaded and Unloaded and also run
 * once in OnApplyTemplate, formats the value text, clamps it and snaps it to Step. It then maps
 * the result onto a 270-degree sweep that drives the arrow rotation and the arc figure. When the
 * template's arrow control raises ShowControl, a CircleSlider is built or reused and placed in the
 * popup. Its live and confirmed values are raised as CurrentValueChangedEvent, and Cancel, Enter
 * or Escape tear it down again.
 */
namespace MiveTra.Base.UI.SoftKeys.Controls
{
    using System;
    using System.Globalization;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using MiveTra.Base.UI.SoftKeys.Dialogs;
    using System.Windows.Input;

    /// <summary>
    /// Simple ConverterValueBox to show ValueBox with without Slider
    /// </summary>
    [TemplatePart(Name = "PART_Arrow", Type = typeof(Polygon))]
    [TemplatePart(Name = "PART_SoftKeyBaseControl", Type = typeof(SoftKeyBaseControl))]
    [TemplatePart(Name = "PART_PopupSlider", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_ArrowRotation", Type = typeof(RotateTransform))]
    [TemplatePart(Name = "PART_Figure", Type = typeof(PathFigure))]
    public class SoftKeyNumericSlider : SoftKeyNumericBase
    {
        #region Fields

        /// <summary>
        /// Popup dial that is present only while the popup is in use; CloseSlider sets it back to
        /// null, and Escape handling uses that null to tell whether a dial is open.
        /// </summary>
        private CircleSlider _Slider;
        /// <summary>
        /// Last arrow angle, already offset by 45 degrees, used as the start of the next rotation
        /// animation.
        /// </summary>
        private double _OldAngle;

        #endregion Fields

        #region Constructor

        public SoftKeyNumericSlider()
            : base()
        {
            // A descriptor is used instead of property metadata because NumericValueProperty
            // belongs to the base class; this keeps the dial arrow, arc and formatted string in
            // step with every value change while the key is loaded.
            Loaded += OnLoaded;
            // Dropping the descriptor registration when unloaded pairs with the registration made
            // in OnLoaded.
            Unloaded += OnUnloaded;
        }

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to override Metadata")]
        static SoftKeyNumericSlider()
        {
            // Points the default style key at this type so the theme style supplies the template
            // parts named above.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SoftKeyNumericSlider), new FrameworkPropertyMetadata(typeof(SoftKeyNumericSlider)));
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Builds or refreshes the popup dial from the current settings; it does nothing when the
        /// template has no PART_PopupSlider.
        /// </summary>
        private void ShowSlider()
        {
            Popup popupSlider = Template.FindName("PART_PopupSlider", this) as Popup;
            if (popupSlider == null)
            {
                return;
            }

            popupSlider.PlacementTarget = this;
            popupSlider.Placement = PlacementMode.Center;
            // The handlers are attached only when a new dial is created, so reopening a dial that
            // still exists does not attach them a second time.
            if (_Slider == null)
            {
                _Slider = new CircleSlider(this);
                _Slider.CancelButtonClick += new RoutedEventHandler(CancelButtonClick);
                _Slider.EnterButtonClick += new RoutedEventHandler(EnterButtonClick);
                _Slider.SliderValueChanged += new RoutedEventHandler(SliderValueChanged);
            }

            // The dial is reloaded with Step, limits, decimal places and the current value on
            // every open, so changes made while it was closed are picked up.
            _Slider.Step = Step;
            _Slider.MinimumValue = MinValue;
            _Slider.MaximumValue = MaxValue;
            _Slider.DecimalPlaces = DecimalPlaces;
            _Slider.InitialValue = NumericValue;
            _Slider.NumericValue = NumericValue;
            _Slider.popupPressedEllipse.Visibility = Visibility.Hidden;
            _Slider.popupPressedBorderEllipse.Visibility = Visibility.Hidden;
            // Lets the dial recompute its own display from the values just assigned.
            _Slider.OnValueChanged();

            popupSlider.Child = _Slider;
        }

        /// <summary>
        /// Tears down the popup dial; it does nothing unless both the template arrow control and a
        /// dial exist.
        /// </summary>
        private void CloseSlider()
        {
            SoftKeyBaseControl arrow = Template.FindName("PART_SoftKeyBaseControl", this) as SoftKeyBaseControl;
            if (arrow != null && _Slider != null)
            {
                // Resetting IsPopupOpen on the arrow control keeps its open/close toggle in step,
                // and focusing it returns keyboard input to the key.
                arrow.IsPopupOpen = false;
                arrow.Focus();
                _Slider.CancelButtonClick -= CancelButtonClick;
                _Slider.EnterButtonClick -= new RoutedEventHandler(EnterButtonClick);
                _Slider.SliderValueChanged -= new RoutedEventHandler(SliderValueChanged);
                // With the handlers detached and the field cleared, the next ShowSlider builds a
                // fresh dial.
                _Slider = null;

                Popup popupSlider = Template.FindName("PART_PopupSlider", this) as Popup;
                if (popupSlider == null)
                {
                    return;
                }

                popupSlider.Child = null;
            }
        }

        #endregion Private Methods

        #region Properties

        /// <summary>
        /// Write-only wrapper; the arrow angle plus 45 is pushed into AngleSmallValueProperty,
        /// where the template can read it.
        /// </summary>
        private double AngleSmallValue
        {
            set
            {
                SetValue(AngleSmallValueProperty, value);
            }
        }
        #endregion properties

        #region DependenyProperty
        /// <summary>
        /// The default of 45 matches the value OnValuePropertyChanged writes when the number sits
        /// at MinValue, where the raw angle is 0.
        /// </summary>
        public static readonly DependencyProperty AngleSmallValueProperty =
            DependencyProperty.Register("AngleSmallValue", typeof(double), typeof(SoftKeyNumericSlider),
            new UIPropertyMetadata(45.0));

        #endregion DependencyProperty

        #region Step

        /// <summary>
        /// Identifies the Step Dependency Property.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(
                "Step",
                typeof(double),
                typeof(SoftKeyNumericSlider),
                new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnStepPropertyChanged)));

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        /// <value>The step.</value>
        [Category("MiveTra")]
        [Description("defines the step between min and max and decimal places if less than 0.")]
        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// Called when value property changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private static void OnValuePropertyChanged(object source, EventArgs e)
        {
            // Called both by the descriptor and directly with null event data, so only the source
            // is used.
            SoftKeyNumericSlider softkey = source as SoftKeyNumericSlider;
            if (softkey == null)
            {
                return;
            }

            double? value = softkey.NumericValue;

            double calculatedValue = 0.0;

            // With DecimalPlaces 2 the format becomes "{0:F2}", so 3.14159 is shown as "3.14" in
            // the resources culture; the text comes from the raw value, before clamping.
            string format = "{0:F" + softkey.DecimalPlaces.ToString(CultureInfo.InvariantCulture.NumberFormat) + "}";
            softkey.NumericValueString = string.Format(MiveTra.Base.UI.Properties.Resources.Culture, format, value);

            calculatedValue = (double)value;

            // correct numeric value by max. value
            if (calculatedValue < softkey.MinValue)
            {
                // Values outside MinValue..MaxValue are pinned to the nearest bound before being
                // snapped to Step.
                calculatedValue = softkey.MinValue;
            }

            if (calculatedValue > softkey.MaxValue)
            {
                calculatedValue = softkey.MaxValue;
            }

            // Snaps to the nearest multiple of Step, e.g. 7.3 with Step 0.5 gives Round(14.6)=15,
            // so 7.5; Math.Round rounds halves to even.
            calculatedValue = (Math.Round(calculatedValue / softkey.Step) * softkey.Step);
            // Snapping can leave the range again, e.g. Min 1, Step 2, value 1 gives Round(0.5)=0,
            // so 0, which this clamps back to 1.
            calculatedValue = Math.Max(softkey.MinValue, Math.Min(softkey.MaxValue, calculatedValue));

            // numeric value DegreesPerIncrement
            double degreesPerIncrement = ((softkey.MaxValue - softkey.MinValue) / 270);
            // The angle is worked out from the offset above MinValue: with Min 0, Max 100 and
            // value 50, degreesPerIncrement is about 0.37, so the angle is 135.
            double numericValue = calculatedValue - softkey.MinValue;

            // after calculation current angle
            double angle = Convert.ToDouble(numericValue / degreesPerIncrement);

            // The value text is already set at this point, so it stays current even before a
            // template exists; the arrow and arc need template parts.
            if (softkey.Template == null)
            {
                return;
            }

            // get arrow
            Polygon arrow = softkey.Template.FindName("PART_Arrow", softkey) as Polygon;
            // Without the arrow polygon neither rotation nor arc is updated.
            if (arrow == null)
            {
                return;
            }

            // create animation
            DoubleAnimation doubleAnimation = new DoubleAnimation();

            // get last angle
            doubleAnimation.From = softkey._OldAngle;

            // get new angle
            doubleAnimation.To = angle + 45;

            // The duration scales FastUI by distance/1000, e.g. a 270-degree move lasts 0.27 times
            // the FastUI duration.
            var searchDistance = Math.Abs(softkey._OldAngle - angle);

            // set animation duration depending on animation timespan and changed distance
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds((searchDistance / 1000) * Animation.GetAnimationDuration(AnimationType.FastUI).TimeSpan.TotalMilliseconds));

            // rotate
            RotateTransform rotation = softkey.Template.FindName("PART_ArrowRotation", softkey) as RotateTransform;
            // The arrow rotation is optional; the stored angle and AngleSmallValue are updated
            // whether or not it exists.
            if (rotation != null)
            {
                rotation.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
            }

            // refresh last angle
            softkey._OldAngle = angle + 45;

            // refresh small angle
            softkey.AngleSmallValue = angle + 45;

            // get figure
            PathFigure figure = softkey.Template.FindName("PART_Figure", softkey) as PathFigure;
            // When the template has no PART_Figure the method ends here, after the arrow has been
            // updated.
            if (figure == null)
            {
                return;
            }

            // The arc start point is (29,132) rotated by the raw angle about (53,108), so it moves
            // with the value along the same 270-degree sweep.
            RotateTransform rotater = new RotateTransform();
            rotater.Angle = angle;
            rotater.CenterX = 53;
            rotater.CenterY = 108;
            Point result = (rotater.Transform(new Point(29, 132)));

            figure.StartPoint = result;

            // The IsLargeArc flag is adjusted only for a figure with exactly two segments whose
            // first one is an ArcSegment.
            PathSegmentCollection figureSegments = figure.Segments;
            // test if first segment is an arc
            if (figureSegments.Count == 2)
            {
                ArcSegment segment = figureSegments[0] as ArcSegment;
                if (segment != null)
                {
                    // if value is bigger than 180, arc must be big
                    if (angle > 180)
                    {
                        // A sweep beyond 180 degrees needs the large arc; e.g. the 135 degrees
                        // from the example above keeps the small one.
                        segment.IsLargeArc = true;
                    }
                    else
                    {
                        segment.IsLargeArc = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a change to the Step property.
        /// </summary>
        /// <param name="source">The <see cref="DependencyObject"/> on which
        /// the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        private static void OnStepPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Enforces a lower bound on Step; setting Step here runs this callback again, and that
            // second run finds the value acceptable.
            SoftKeyNumericSlider softkey = source as SoftKeyNumericSlider;
            if (softkey != null)
            {
                if (softkey.DecimalPlaces > 0)
                {
                    // With DecimalPlaces 2 the minimum is 0.01, so a Step of 0.001 is raised to
                    // 0.01.
                    double minimum = Math.Pow(10, -softkey.DecimalPlaces);
                    if (softkey.Step < minimum)
                    {
                        softkey.Step = minimum;
                    }
                }
                else
                {
                    // With no decimal places, zero or negative steps become 1, so the division in
                    // the snapping step never uses a non-positive Step.
                    if (softkey.Step <= 0)
                    {
                        softkey.Step = 1;
                    }
                }
            }
        }
        #endregion Step

        #region EventHandler

        /// <summary>
        /// Closes the dial without raising any value event.
        /// </summary>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            CloseSlider();
        }

        /// <summary>
        /// Commits the dial's value by raising CurrentValueChangedEvent, then closes the dial.
        /// </summary>
        private void EnterButtonClick(object sender, RoutedEventArgs e)
        {
            if (_Slider != null)
            {
                var routedArgs = new SoftKeyRoutedEventArgs();
                routedArgs.Value = _Slider.NumericValue;

                routedArgs.RoutedEvent = CurrentValueChangedEvent;
                RaiseEvent(routedArgs);
            }
            CloseSlider();
        }

        /// <summary>
        /// Raises the same event as Enter on every dial movement, but leaves the popup open.
        /// </summary>
        private void SliderValueChanged(object sender, RoutedEventArgs e)
        {
            // generate new ValueChangedEvent to change Dependency-Property, but
            // dont close softkeyarrow with the click of the checkmark
            if (_Slider != null)
            {
                var routedArgs = new SoftKeyRoutedEventArgs();
                routedArgs.Value = _Slider.NumericValue;

                // only raise CurrentChanged, but do not check same
                routedArgs.RoutedEvent = CurrentValueChangedEvent;
                RaiseEvent(routedArgs);
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one registration when Loaded fires more than once;
        /// the direct call then syncs the display right away.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(NumericValueProperty, typeof(SoftKeyNumericSlider));
            descriptor.RemoveValueChanged(this, OnValuePropertyChanged);
            descriptor.AddValueChanged(this, OnValuePropertyChanged);
            OnValuePropertyChanged(this, null);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(NumericValueProperty, typeof(SoftKeyNumericSlider));
            descriptor.RemoveValueChanged(this, OnValuePropertyChanged);
        }

        #endregion EventHandler

        #region Overrides

        /// <summary>
        /// The base handling runs first; Escape is marked handled and closes the dial only while
        /// one is open.
        /// </summary>
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e == null)
            {
                return;
            }

            var key = e.Key;
            switch (key)
            {
                case Key.Escape:
                    {
                        if (_Slider != null)
                        {
                            e.Handled = true;
                            CloseSlider();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Runs the value update once for the new template parts, then links the template's arrow
        /// control so that its ShowControl event opens the dial.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // calculate value of DependencyProperty and set result when apply Template for first time
            OnValuePropertyChanged(this, null);

            // cancel Slider when pop up closed (if user access key-events or closes the pop up without
            // the buttons cancel and enter)
            SoftKeyBaseControl arrow = Template.FindName("PART_SoftKeyBaseControl", this) as SoftKeyBaseControl;
            if (arrow == null)
            {
                return;
            }

            arrow.ShowControl += PopOpened;
        }

        /// <summary>
        /// ShowControl is raised by the arrow control when a mouse release opens its popup or when
        /// Space is released.
        /// </summary>
        private void PopOpened(object sender, EventArgs e)
        {
            ShowSlider();
        }
        #endregion Overrides
    }
}
