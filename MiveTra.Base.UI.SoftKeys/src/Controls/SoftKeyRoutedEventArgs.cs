using System.Windows;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    /// <summary>
    /// Arguments of SoftKeyButtonBase.CurrentValueChangedEvent: the new value (int or double).
    /// </summary>
    public class SoftKeyRoutedEventArgs : RoutedEventArgs
    {
        public object Value { get; set; }
    }
}
