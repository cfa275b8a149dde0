namespace MiveTra.Base.UI.Controls
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// It is a panel with one child shown with a shadow and round(optional) corner.
  /// </summary>
  public class OuterShadow : Decorator
  {
    /// <summary>
    /// Shared brushes are built once in the static constructor and frozen, so every instance reuses
    /// them.
    /// </summary>
    private static SolidColorBrush _BackgroundBrush;
    private static LinearGradientBrush _RightBrush;
    private static LinearGradientBrush _BottomBrush;
    private static RadialGradientBrush _BottomRightBrush;
    private static RadialGradientBrush _TopRightBrush;
    private static RadialGradientBrush _BottomLeftBrush;

    /// <summary>
    /// Initializes static members of the <see cref="OuterShadow"/> class.
    /// </summary>
    static OuterShadow()
    {
      // The default right and bottom margin of 6 leaves space for the shadow, which extends past
      // the element's right and bottom edges.
      FrameworkElement.MarginProperty.OverrideMetadata(
        typeof(OuterShadow),
        new FrameworkPropertyMetadata(new Thickness(0, 0, 6, 6)));
      CreateBrushes();
    }

    public double CornerRadius { get; set; }

    public double ShadowDepth { get; set; }

    protected override void OnRender(DrawingContext drawingContext)
    {
      if (drawingContext == null)
      {
        return;
      }

      // Nothing is drawn unless the depth is positive and both sizes are at least twice the depth
      // and twice the corner radius.
      // With depth 4, the element must be at least 8 by 8.
      if (ShadowDepth > 0 && ActualWidth >= (ShadowDepth * 2) && ActualHeight >= (ShadowDepth * 2)
        && ActualWidth >= (CornerRadius * 2) && ActualHeight >= (CornerRadius * 2))
      {
        /* Main background shadow rectagle */
        var middleStrip = new Rect(ShadowDepth, ShadowDepth, ActualWidth - (CornerRadius), ActualHeight - (CornerRadius));
        drawingContext.DrawRectangle(_BackgroundBrush, null, middleStrip);

        /* Create the top right corner brush , half in half out(the outside that is) */
        var topRightArc = new Rect(ActualWidth - (CornerRadius - ShadowDepth), ShadowDepth, CornerRadius, CornerRadius);
        drawingContext.DrawRectangle(_TopRightBrush, null, topRightArc);

        /* Create the right side brush to go beside the top right corner outside radius */
        var rightSide = new Rect(ActualWidth - (CornerRadius - ShadowDepth), CornerRadius + ShadowDepth, CornerRadius, ActualHeight - (CornerRadius * 2));
        drawingContext.DrawRectangle(_RightBrush, null, rightSide);

        /* Create the bottom right corner brush, half in half out(the outside that is) */
        var bottomRightArc = new Rect(ActualWidth - (CornerRadius - ShadowDepth), ActualHeight - (CornerRadius - ShadowDepth), CornerRadius, CornerRadius);
        drawingContext.DrawRectangle(_BottomRightBrush, null, bottomRightArc);

        /* Create the underside brush to go beside the bottom right corner outside radius */
        var underSide = new Rect(ShadowDepth + CornerRadius, ActualHeight - (CornerRadius - ShadowDepth), ActualWidth - (CornerRadius * 2), CornerRadius);
        drawingContext.DrawRectangle(_BottomBrush, null, underSide);

        /* Create the bottom left corner brush, half in half out(the outside that is) */
        var bottomLeftArc = new Rect(ShadowDepth, ActualHeight - (CornerRadius - ShadowDepth), CornerRadius, CornerRadius);
        drawingContext.DrawRectangle(_BottomLeftBrush, null, bottomLeftArc);
      }
    }

    /// <summary>
    /// Creates the gradient brushes used to draw the shadow.
    /// </summary>
    private static void CreateBrushes()
    {
      var gradientStart = Color.FromArgb(100, 0, 0, 0);
      var gradientEnd = Color.FromArgb(10, 0, 0, 0);
      var gradientStops = new GradientStopCollection(2);
      // The colour stays at full strength until halfway, then fades to the faint end colour. The
      // inner half of each strip is therefore solid.
      gradientStops.Add(new GradientStop(gradientStart, 0.5));
      gradientStops.Add(new GradientStop(gradientEnd, 1));

      // The body uses the gradient's start colour, so it meets the strips and corners without a
      // visible seam.
      _BackgroundBrush = new SolidColorBrush(gradientStart);
      _BackgroundBrush.Freeze();

      _RightBrush = new LinearGradientBrush(gradientStops, new Point(0d, 0d), new Point(1d, 0d));
      _RightBrush.Freeze();

      _BottomBrush = new LinearGradientBrush(gradientStops, new Point(0d, 0d), new Point(0d, 1d));
      _BottomBrush.Freeze();

      _BottomRightBrush = new RadialGradientBrush(gradientStops);
      // The centre sits at the rect's top-left, and radius 1 spans the whole rect. The fade
      // therefore runs outward toward the bottom-right corner.
      _BottomRightBrush.GradientOrigin = new Point(0d, 0d);
      _BottomRightBrush.Center = new Point(0d, 0d);
      _BottomRightBrush.RadiusX = 1;
      _BottomRightBrush.RadiusY = 1;
      _BottomRightBrush.Freeze();

      _TopRightBrush = new RadialGradientBrush(gradientStops);
      _TopRightBrush.GradientOrigin = new Point(0d, 1d);
      _TopRightBrush.Center = new Point(0d, 1d);
      _TopRightBrush.RadiusX = 1;
      _TopRightBrush.RadiusY = 1;
      _TopRightBrush.Freeze();

      _BottomLeftBrush = new RadialGradientBrush(gradientStops);
      _BottomLeftBrush.GradientOrigin = new Point(1d, 0d);
      _BottomLeftBrush.Center = new Point(1d, 0d);
      _BottomLeftBrush.RadiusX = 1;
      _BottomLeftBrush.RadiusY = 1;
      _BottomLeftBrush.Freeze();
    }
  }
}
