/*
 * A control with no logic of its own, whose static constructor makes WPF look up its default style
 * by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiveTra.Base.UI
{
  class LongTouchIndicator : Control
  {
    static LongTouchIndicator()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
          typeof(LongTouchIndicator),
          new FrameworkPropertyMetadata(typeof(LongTouchIndicator)));
    }

    public LongTouchIndicator()
    {
    }
  }
}
