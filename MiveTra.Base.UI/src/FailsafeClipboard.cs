/*
 * Wraps WPF Clipboard calls so that a COMException is logged and retried rather than thrown. Each
 * public method hands its call to TryMulti. TryMulti tries up to three times and, if every try
 * fails, returns default(T): null for GetText and GetData, and false for the Contains checks.
 * Exceptions other than COMException are not caught and still propagate.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using MiveTra.Base.Logging;

namespace MiveTra.Base.UI {
    public static class FailsafeClipboard {
        static readonly ILogger _Logger = LogManager.GetLogger(typeof(FailsafeClipboard));

        public static void Clear() {
            TryMulti(() => {
                Clipboard.Clear();
                // The null return only gives TryMulti a result type for operations that return
                // nothing.
                return (object) null;
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "We want to have the same API as System")]
        public static string GetText() {
            return TryMulti(Clipboard.GetText);
        }

        /// <summary>
        /// Each failed try is logged with its try number, 1 to 3, followed by a 10 ms pause.
        /// </summary>
        static TResult TryMulti<TResult>(Func<TResult> function) {
            for (int i = 0; i < 3; i++) {
                try {
                    return function.Invoke();
                } catch (COMException ex) {
                    _Logger.Warn("Failed to access clipboard. Retry Count: " + (i + 1), ex);
                }
                // The pause also follows the third failure, so the worst case waits about 30 ms
                // beyond the calls themselves.
                Thread.Sleep(10);
            }

            return default(TResult);
        }

        public static void SetText(string text) {
            TryMulti(() => {
                Clipboard.SetText(text);
                return (object) null;
            });
        }

        public static bool ContainsText() {
            return TryMulti(Clipboard.ContainsText);
        }

        public static void SetData(string format, object data) {
            TryMulti(() => {
                Clipboard.SetData(format, data);
                return (object) null;
            });
        }

        public static object GetData(string format) {
            return TryMulti(() => Clipboard.GetData(format));
        }

        public static bool ContainsData(string format) {
            return TryMulti(() => Clipboard.ContainsData(format));
        }
    }
}
