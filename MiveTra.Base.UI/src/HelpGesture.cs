/*
 * Shows tooltips on touch input through an attached boolean property. Setting the property to true
 * subscribes the element to touch, drag and mouse events, and setting it back to false
 * unsubscribes it. All elements share one static timer and one static current element. TouchEnter
 * records the element and starts the 180 ms timer, and TouchDown, TouchUp, DragEnter and
 * TouchLeave stop it. When the timer fires, the element's tooltip opens and ToolTipService is
 * switched off for that element. A later TouchEnter or MouseEnter switches the service back on.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MiveTra.Base.Logging;

namespace MiveTra.Base.UI
{
  public static class HelpGesture
  {
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(HelpGesture));
    /// <summary>
    /// The default is false, and every change of the value runs OnUseHelpGestureChanged, which
    /// subscribes or unsubscribes the handlers.
    /// </summary>
    public static readonly DependencyProperty UseHelpGestureProperty =
      DependencyProperty.RegisterAttached("UseHelpGesture", typeof(bool), typeof(HelpGesture), new UIPropertyMetadata(false, OnUseHelpGestureChanged));

    /// <summary>
    /// The timer and the element are shared by every element that uses the gesture, so only the
    /// element touched most recently is tracked.
    /// </summary>
    private static DispatcherTimer _HelpGestureTimer;
    private static FrameworkElement _Element;
    /// <summary>
    /// Returns false for a null object rather than throwing.
    /// </summary>
    public static bool GetUseHelpGesture(DependencyObject obj)
    {
      bool result = false;

      if (obj != null)
      {
        result = (bool)obj.GetValue(UseHelpGestureProperty);
      }

      return result;
    }
    public static void SetUseHelpGesture(DependencyObject obj, bool value)
    {
      if (obj != null)
      {
        obj.SetValue(UseHelpGestureProperty, value);
      }
    }

    private static void OnUseHelpGestureChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      UIElement element = sender as UIElement;
      if (element != null)
      {
        // Handlers are added only on a change from false to true and removed only on a change from
        // true to false, so an element is never subscribed twice. ShowOnDisabled lets the tooltip
        // appear on disabled elements too.
        if ((bool)e.NewValue && ((bool)e.OldValue == false))
        { 
          element.TouchEnter += OnTouchEnter;
          element.TouchLeave += OnTouchLeave;
          element.TouchDown += OnTouchDown;
          element.TouchUp += OnTouchUp;
          element.DragEnter += OnDragEnter;
          element.MouseEnter += OnMouseEnter;
          ToolTipService.SetShowOnDisabled(element, true);
        }
        else if ((bool)e.NewValue == false && ((bool)e.OldValue))
        {
          element.TouchEnter -= OnTouchEnter;
          element.TouchLeave -= OnTouchLeave;
          element.TouchDown -= OnTouchDown;
          element.TouchUp -= OnTouchUp;
          element.DragEnter -= OnDragEnter;
          element.MouseEnter -= OnMouseEnter;
          // Turning off any element stops and discards the shared timer, and the next TouchEnter
          // creates a fresh one.
          if (_HelpGestureTimer != null)
          {
            _HelpGestureTimer.Stop();
            _HelpGestureTimer = null;
          }
        }

      }
    }
    
    /// <summary>
    /// Entering a drag cancels a pending tooltip, so no tooltip opens while the user is dragging.
    /// </summary>
    private static void OnDragEnter(object sender, DragEventArgs e)
    {
      if (_HelpGestureTimer != null)
      {
        _HelpGestureTimer.Stop();
      }
      if (_Logger.IsDebugEnabled && _Element != null && _HelpGestureTimer != null)
        _Logger.DebugFormat("DragEnter: Stop ToolTip-Timer for object {0}", _Element);
    }

    private static void OnTouchUp(object sender, TouchEventArgs e)
    {
      if (_HelpGestureTimer != null)
      {
        _HelpGestureTimer.Stop();
      }
      if (_Logger.IsDebugEnabled && _Element != null && _HelpGestureTimer != null)
        _Logger.DebugFormat("TouchUp: Stop ToolTip-Timer for object {0}", _Element);
    }

    private static void OnTouchDown(object sender, TouchEventArgs e)
    {
      if (_HelpGestureTimer != null)
      {
        _HelpGestureTimer.Stop();
        if (_Logger.IsDebugEnabled && _Element != null && _HelpGestureTimer.IsEnabled)
          _Logger.DebugFormat("TouchDown: Stop ToolTip-Timer for object {0}", _Element);
      }
    }

    /// <summary>
    /// Closes the open tooltip only if the element's ToolTip property already holds a ToolTip
    /// object, which the timer tick guarantees for string tips.
    /// </summary>
    private static void OnTouchLeave(object sender, TouchEventArgs e)
    {
      if (_HelpGestureTimer != null)
      {
        _HelpGestureTimer.Stop();
        if (_Logger.IsDebugEnabled && _Element != null && _HelpGestureTimer.IsEnabled)
          _Logger.DebugFormat("TouchLeave: Stop ToolTip-Timer for object {0}", _Element);
      }
      if (_Element != null)
      {
        ToolTip toolTip = _Element.ToolTip as ToolTip;

        if (toolTip != null)
        {
          toolTip.IsOpen = false;
        }
      }
    }

    /// <summary>
    /// The previously tracked element gets its tooltip service back before the new element replaces
    /// it. The timer is created once and then restarted on each enter. For example, touching a
    /// second element 100 ms after the first resets the countdown, so only the second element's
    /// tooltip opens, 180 ms later.
    /// </summary>
    private static void OnTouchEnter(object sender, TouchEventArgs e)
    {
      if (_Element != null && !ToolTipService.GetIsEnabled(_Element))
      {
        ToolTipService.SetIsEnabled(_Element, true);
      }
      _Element = sender as FrameworkElement;
      if (_HelpGestureTimer != null)
      {
        _HelpGestureTimer.Stop();
      }
      else
      {
        _HelpGestureTimer = new DispatcherTimer();
        _HelpGestureTimer.Interval = TimeSpan.FromMilliseconds(180); 
        _HelpGestureTimer.Tick += HelpGestureTimerTick;
      }
      
      _HelpGestureTimer.Start();
      if (_Logger.IsDebugEnabled && _Element != null)
        _Logger.DebugFormat("TouchEnter: Start ToolTip-Timer for object {0}", _Element);
      
    }

    /// <summary>
    /// Stopping first makes each start fire only once. A plain string tooltip is replaced by a
    /// ToolTip object placed on the element, so this tick and OnTouchLeave can both open and close
    /// it. Disabling the service afterwards stops WPF from managing the manually opened tooltip.
    /// </summary>
    private static void HelpGestureTimerTick(object sender, EventArgs e)
    {
      if (_HelpGestureTimer != null)
      {
        _HelpGestureTimer.Stop();
      }
      if (_Element != null)
      {
        if (_Logger.IsDebugEnabled)
          _Logger.DebugFormat("ToolTip of object {0}", _Element);
        string tip = _Element.ToolTip as string;
        ToolTip toolTip;
        if (!String.IsNullOrEmpty(tip))
        {
          toolTip = new ToolTip();
          toolTip.Content = tip;
          toolTip.PlacementTarget = _Element;
          _Element.ToolTip = toolTip;
        }
        toolTip = _Element.ToolTip as ToolTip;
        if (toolTip != null)
        {
          toolTip.IsOpen = true;
          ToolTipService.SetIsEnabled(_Element, false);
        }
      }
    }

    /// <summary>
    /// A mouse hover gives the last touched element its normal tooltip behaviour back.
    /// </summary>
    private static void OnMouseEnter(object sender, MouseEventArgs e)
    {
      if (_Element != null && !ToolTipService.GetIsEnabled(_Element))
      {
        ToolTipService.SetIsEnabled(_Element, true);
      }
    }
  }
}
