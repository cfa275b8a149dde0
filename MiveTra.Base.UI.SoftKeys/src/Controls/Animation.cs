using System;
using System.Windows;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    /// <summary>
    /// Kinds of animation the soft keys use.
    /// </summary>
    public enum AnimationType
    {
        FastUI
    }

    /// <summary>
    /// Durations of the soft key animations.
    /// </summary>
    public static class Animation
    {
        /// <summary>
        /// FastUI (the only kind) lasts 200 ms.
        /// </summary>
        public static Duration GetAnimationDuration(AnimationType animationType)
        {
            return new Duration(TimeSpan.FromMilliseconds(200));
        }
    }
}
