/*
 * Internal control that positions the Line from its template by building a translation followed by
 * a rotation from its own properties. The transform is created only in OnApplyTemplate, and none
 * of the properties has a change callback. So changing Angle, OffsetX, OffsetY, CenterX or CenterY
 * afterwards does not move the line until the template is applied again. X2, Y2 and Brush are only
 * stored here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    [TemplatePart(Name = "PART_LineElement", Type = typeof(Line))]
    internal class TransformLine : Control
    {
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to override Metadata")]
        static TransformLine()
        {
            // Rotation angle in degrees, as RotateTransform expects. Defaults to 0, which means no
            // rotation.
            AngleProperty = DependencyProperty.Register("Angle",
                                                        typeof(Double),
                                                        typeof(TransformLine),
                                                        new UIPropertyMetadata((0.0)));
            // Defaults to 0.0. This class only stores it and never reads it.
            X2Property = DependencyProperty.Register("X2",
                                                     typeof(Double),
                                                     typeof(TransformLine),
                                                     new UIPropertyMetadata((0.0)));
            // Defaults to 0.0. This class only stores it and never reads it.
            Y2Property = DependencyProperty.Register("Y2",
                                                     typeof(Double),
                                                     typeof(TransformLine),
                                                     new UIPropertyMetadata((0.0)));

            // Defaults to the shared Brushes.White instance.
            BrushProperty = DependencyProperty.Register("Brush",
                                                        typeof(Brush),
                                                        typeof(TransformLine),
                                                        new UIPropertyMetadata((Brushes.White)));

            // Horizontal shift applied before the rotation. Defaults to 0.0.
            OffsetXProperty = DependencyProperty.Register("OffsetX",
                                                          typeof(Double),
                                                          typeof(TransformLine),
                                                          new UIPropertyMetadata((0.0)));
            OffsetYProperty = DependencyProperty.Register("OffsetY",
                                                          typeof(Double),
                                                          typeof(TransformLine),
                                                          new UIPropertyMetadata((0.0)));
            // Rotation center. Because it is applied after the translation, it is not shifted by
            // OffsetX or OffsetY.
            CenterXProperty = DependencyProperty.Register("CenterX",
                                                          typeof(Double),
                                                          typeof(TransformLine),
                                                          new UIPropertyMetadata((0.0)));
            CenterYProperty = DependencyProperty.Register("CenterY",
                                                          typeof(Double),
                                                          typeof(TransformLine),
                                                          new UIPropertyMetadata((0.0)));
            // Points WPF at the theme style for this type, which must contain the PART_LineElement
            // line.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransformLine), new FrameworkPropertyMetadata(typeof(TransformLine)));
        }

        public static readonly DependencyProperty AngleProperty;

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty X2Property;
        public double X2
        {
            get { return (double)GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        public static readonly DependencyProperty Y2Property;
        public double Y2
        {
            get { return (double)GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        public static readonly DependencyProperty BrushProperty;
        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        public static readonly DependencyProperty OffsetXProperty;
        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }

        public static readonly DependencyProperty OffsetYProperty;
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }

        public static readonly DependencyProperty CenterXProperty;
        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }

        public static readonly DependencyProperty CenterYProperty;
        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }

        /// <summary>
        /// Returns without changes if the template has no PART_LineElement. Otherwise it replaces
        /// the line's RenderTransform, overwriting any transform the template set on it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Line line = (Template.FindName("PART_LineElement", this) as Line);
            if (line == null)
            {
                return;
            }
            // In a TransformGroup, children apply in order, so points are shifted first and then
            // rotated about (CenterX, CenterY). Example: OffsetX 10, Angle 90 and center (0,0)
            // move the point (5,0) to (15,0), then to (0,15).
            var tg = new TransformGroup();
            tg.Children.Add(new TranslateTransform(OffsetX, OffsetY));
            tg.Children.Add(new RotateTransform(Angle, CenterX, CenterY));
            line.RenderTransform = tg;
        }
    }
}
