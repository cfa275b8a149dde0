/*
 * Stacks children top to bottom with a fixed three-unit gap between neighbours and paints a
 * separator into each gap. MeasureOverride adds up the children's natural heights plus the gaps.
 * ArrangeOverride places each child at the running total of the heights and gaps above it. After
 * arranging, a private DrawingVisual is created once, added as an extra visual child, and redrawn.
 * It fills each gap with a VisualBrush of a Grid that holds a horizontal SeparatorFunctionKeys,
 * and it reads the same desired heights that arrange uses, so gaps and separators line up.
 */
namespace MiveTra.Base.UI.Controls
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  internal class StackPanelWithSeparator : StackPanel
  {
    /// <summary>
    ///   The height of the separator lines.
    /// </summary>
    private const int _SeparatorHeight = 3;

    /// <summary>
    ///   The element used as the visual for drawing separators between children.
    /// </summary>
    private readonly Grid _Separator;

    /// <summary>
    ///   optimized separator renderer.
    /// </summary>
    /// <see cref="SeparatorRenderer"/>
    private SeparatorRenderer _Renderer;

    /// <summary>
    ///   Identifies the <see cref="SeparatorMargin"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SeparatorMarginProperty =
      DependencyProperty.Register(
        "SeparatorMargin",
        typeof(Thickness),
        typeof(StackPanelWithSeparator),
        new UIPropertyMetadata(new Thickness(0)));

    /// <summary>
    ///   Initializes a new instance of the <see cref="StackPanelWithSeparator"/> class.
    /// </summary>
    public StackPanelWithSeparator()
    {
      // The Grid is not added to the panel's children. It serves only as the source visual for the
      // brush that paints the separators.
      _Separator = new Grid();

      var separator = new SeparatorFunctionKeys()
        {
          Orientation = Orientation.Horizontal,
          Height = _SeparatorHeight
        };

      _Separator.Children.Add(separator);
    }

    [Category("MiveTra")]
    [Description("Defines that the Label is visible.")]
    public Thickness SeparatorMargin
    {
      get
      { return (Thickness)GetValue(SeparatorMarginProperty); }

      set
      { SetValue(SeparatorMarginProperty, value); }
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
      var size = default(Size);

      UIElementCollection children = InternalChildren;
      // Each child gets the full arrange width. Only Y and Height change per child.
      var separationRect = new Rect(arrangeSize);
      double separatorHeight = 0.0;

      // Arrange the individual children in this stack panel.
      for (int i = 0, count = children.Count; i < count; i++)
      {
        UIElement child = children[i];

        if (child != null)
        {
          // separatorHeight carries the previous child's height plus the gap. With heights 20 and
          // 30, the children start at 0, 23 and 56.
          separationRect.Y += separatorHeight;

          Size desiredSize = child.DesiredSize;
          separatorHeight = desiredSize.Height;
          separationRect.Height = separatorHeight;

          child.Arrange(separationRect);

          separatorHeight += _SeparatorHeight;
          size.Width = Math.Max(size.Width, child.DesiredSize.Width);
        }
      }

      // The renderer must be a visual child before UpdateRenderBounds runs, because that method
      // finds this panel through its visual parent and draws nothing without one.
      SeparatorRenderer renderer = EnsureSeparatorRenderer();

      if (renderer != null)
      {
        // This width and margin set the horizontal extent that the renderer computes for each
        // separator band.
        _Separator.Width = arrangeSize.Width;
        _Separator.Margin = SeparatorMargin;

        renderer.UpdateRenderBounds(_Separator);
      }

      return arrangeSize;
    }

    protected override Size MeasureOverride(Size constraint)
    {
      var size = default(Size);

      var children = InternalChildren;
      var elementSize = constraint;
      // An unbounded height lets each child report its natural height.
      elementSize.Height = Double.PositiveInfinity;

      int count = children.Count;
      for (int i = 0; i < count; i++)
      {
        UIElement child = children[i];

        if (child != null)
        {
          child.Measure(elementSize);
          Size desiredSize = child.DesiredSize;
          size.Width = Math.Max(size.Width, desiredSize.Width);
          size.Height += desiredSize.Height;
        }
      }

      if (_Separator != null)
      {
        // Clears the Width that ArrangeOverride last assigned, so the separator is measured
        // against the constraint width.
        _Separator.ClearValue(WidthProperty);
        _Separator.Measure(elementSize);

        // There is one gap per pair of neighbours: children of heights 20 and 30 give 50 + 3 = 53.
        // The Max keeps zero children from giving a negative height.
        var separatorHeight = Math.Max(count - 1, 0) * (double)_SeparatorHeight;
        size.Height += separatorHeight;
      }

      return size;
    }

    protected override int VisualChildrenCount
    {
      get
      {
        int baseCount = base.VisualChildrenCount;
        // The renderer is counted only after ArrangeOverride has created it. It sits at the last
        // index, after the base children.
        int rendererCount = _Renderer == null ? 0 : 1;

        return baseCount + rendererCount;
      }
    }

    protected override Visual GetVisualChild(int index)
    {
      // An index equal to the base count addresses the renderer.
      if (index == base.VisualChildrenCount)
      {
        if (_Renderer == null)
        {
          throw new ArgumentOutOfRangeException("index");
        }

        return _Renderer;
      }

      return base.GetVisualChild(index);
    }

    protected override bool HasLogicalOrientation
    {
      get { return true; }
    }

    protected override Orientation LogicalOrientation
    {
      get { return Orientation.Vertical; }
    }

    private SeparatorRenderer EnsureSeparatorRenderer()
    {
      if (_Renderer == null)
      {
        _Renderer = new SeparatorRenderer();
        AddVisualChild(_Renderer);
      }

      return _Renderer;
    }

    /// <summary>
    ///   Optimized renderer for drawing separators between items.
    /// </summary>
    private class SeparatorRenderer : DrawingVisual
    {
      private static void DrawSeparator(DrawingContext drawingContext, Brush brush, double startX, double startY, double endX, double endY)
      {
        var pt1 = new Point(startX, startY);
        var pt2 = new Point(endX, endY);

        drawingContext.DrawRectangle(brush, null, new Rect(pt1, pt2));
      }

      internal void UpdateRenderBounds(FrameworkElement visual)
      {
        using (var dc = RenderOpen())
        {
          var parent = VisualTreeHelper.GetParent(this) as StackPanelWithSeparator;

          if (parent != null)
          {
            var count = parent.Children.Count;
            var height = (double)_SeparatorHeight;
            var yOffset = 0.0;

            var startX = Math.Max(0, visual.Margin.Left);
            // This is the margin-reduced width, capped at Width itself: a Width of 200 with
            // margins of 10 and 10 gives 180, drawn from x 10.
            var separatorWidth = Math.Min(visual.Width - visual.Margin.Left - visual.Margin.Right, visual.Width);

            var brush = new VisualBrush();
            brush.Visual = visual;

            // Draws count - 1 bands, each just below the previous item's desired height. yOffset
            // then skips the gap to match the arrange offsets, so heights 20 and 30 give bands at
            // 20–23 and 53–56.
            for (int i = 1; i < count; i++)
            {
              var itemHeight = parent.Children[i - 1].DesiredSize.Height;
              var renderStartPos = yOffset + itemHeight;

              DrawSeparator(
                dc, 
                brush, 
                startX, 
                renderStartPos, 
                startX + separatorWidth, 
                renderStartPos + height);

              yOffset = renderStartPos + height;
            }
          }
        }
      }
    }
  }
}
