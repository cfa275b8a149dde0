using System;
using System.Globalization;
using System.Windows.Controls;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// Validates an edited value against its original value.
    /// </summary>
    public interface IValidationCommand
    {
        ValidationResult Validate(object value, object originalValue, object validateParameter);

        string DisplayHint { get; }
    }

    /// <summary>
    /// Tells that data below a path has changed.
    /// </summary>
    public interface INotifyDataChangedInfo
    {
        event EventHandler<NotifyDataChangedEventArgs> NotifyChanged;
    }

    public class NotifyDataChangedEventArgs : EventArgs
    {
        public NotifyDataChangedEventArgs(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Path of the data that changed.
        /// </summary>
        public string Path { get; private set; }
    }

    /// <summary>
    /// Puts soft hyphens into a text.
    /// </summary>
    public interface IHyphenator : IDisposable
    {
        string GetString(string org, CultureInfo culture);
    }

    /// <summary>
    /// How a window or dialog is shown.
    /// </summary>
    public enum DisplayMode
    {
        NotSet,
        Touch,
        NonTouch,
        AV1440x900
    }

    /// <summary>
    /// Rights of the current user, lowest first.
    /// </summary>
    public enum UserRight
    {
        Low,
        User,
        Service,
        Administrator
    }

    /// <summary>
    /// Size of a key. In this namespace (not Controls) because soft keys compare their Extent
    /// property with it where only this namespace is in scope.
    /// </summary>
    public enum Extent
    {
        Small,
        Big
    }
}
