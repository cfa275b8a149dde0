/*
 * Shows a borderless, fixed-size start-up window centred on screen, sized to its content and kept
 * above other windows without a taskbar entry. A gray-bordered panel holds the title resource and
 * the running assembly's version.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace RenraTo.MakeST.UI
{
    /// <summary>
    /// Start-up screen with the program title and version, shown while the main window is built.
    /// </summary>
    public class SplashScreen : System.Windows.Window
    {
        public SplashScreen()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;

            var panel = new StackPanel { Margin = new Thickness(40) };
            panel.Children.Add(new TextBlock { Text = RenraTo.MakeST.UI.Properties.Resources.MakeStTitle, FontSize = 32, HorizontalAlignment = HorizontalAlignment.Center });
            panel.Children.Add(new TextBlock { Text = Assembly.GetExecutingAssembly().GetName().Version.ToString(), HorizontalAlignment = HorizontalAlignment.Center });
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray, Child = panel };
        }
    }
}
