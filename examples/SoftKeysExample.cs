using System;
using System.Threading;
using System.Windows;
using MiveTra.Base.UI.SoftKeys.Controls;

namespace Examples
{
    /// <summary>MiveTra.Base.UI.SoftKeys: a SoftKeyNumericSlider in a window; prints each value the key raises. WPF: runs on Windows only.</summary>
    public static class SoftKeysExample
    {
        public static void Run(string[] args)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Console.WriteLine("SoftKeys: the SoftKeyNumericSlider needs WPF (Windows, .NET Framework 4.8); it does not run under Mono.");
                return;
            }
            // WPF controls live on an STA thread; the WPF types are named only in RunOnUiThread.
            var lThread = new Thread(RunOnUiThread);
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
            lThread.Join();
        }

        private static void RunOnUiThread()
        {
            var lSlider = new SoftKeyNumericSlider { MinValue = 0, MaxValue = 100, Step = 5, NumericValue = 50 };
            lSlider.ValueChangedEvent += (s, e) => Console.WriteLine("value {0}", ((SoftKeyRoutedEventArgs)e).Value);
            var lWindow = new Window { Title = "SoftKeyNumericSlider", Content = lSlider, SizeToContent = SizeToContent.WidthAndHeight };
            lWindow.ShowDialog();
        }
    }
}
