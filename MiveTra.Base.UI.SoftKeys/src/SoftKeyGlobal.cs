/*
 * Process-wide static state shared by soft keys. It holds the collection of open controls that
 * SoftKeyButtonBase consults to block clicks from other keys, plus a touch-down list and index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace MiveTra.Base.UI.SoftKeys
{
    static internal class SoftKeyGlobal
    {
        static public Collection<UIElement> SoftKeyCurrentControlsOpen
        {
            get
            {
                return _SoftKeyCurrentControlsOpen;
            }
        }

        static readonly public List<int> TouchDownList = new List<int>();
        /// <summary>
        /// Starts at -1 and is a mutable public static, so any code in the assembly can change it.
        /// </summary>
        static public int FirstTouchDownIndex = -1;
        static readonly private Collection<UIElement> _SoftKeyCurrentControlsOpen = new Collection<UIElement>();
    }
}
