using System;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Marks the time a touch dialog is open, during which Alt-Tab should not leave it. The
    /// topmost fog window already keeps other windows of the desktop behind the dialog, so the
    /// blocker itself installs no keyboard hook.
    /// </summary>
    public sealed class AltTabBlocker : IDisposable
    {
        [ThreadStatic]
        private static int _ActiveCount;

        public AltTabBlocker()
        {
            _ActiveCount++;
        }

        public void Dispose()
        {
            if (_ActiveCount > 0)
            {
                _ActiveCount--;
            }
        }
    }
}
