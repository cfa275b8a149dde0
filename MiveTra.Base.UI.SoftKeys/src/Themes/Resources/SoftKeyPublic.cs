/*
 * Publishes resource keys for the soft key raster and five group color brushes, so code and XAML
 * can look up these theme resources by key. Each getter creates its ComponentResourceKey on first
 * access and caches it in a static field, and later calls return the cached instance. Keys are
 * built from this type and a fixed id string, and ComponentResourceKey compares by both. A
 * separately created key with the same pair therefore finds the same resource.
 */
using System.Windows;

namespace MiveTra.Base.UI.SoftKeys.Themes.Resources
{
    public static class SoftKeyPublic
    {
        /// <summary>
        /// Null until the matching getter runs for the first time.
        /// </summary>
        static ResourceKey _SoftKeyRaster;
        static ResourceKey _SoftKeyGroupColorABrush;
        static ResourceKey _SoftKeyGroupColorBBrush;
        static ResourceKey _SoftKeyGroupColorCBrush;
        static ResourceKey _SoftKeyGroupColorDBrush;
        static ResourceKey _SoftKeyGroupColorEBrush;

        /// <summary>
        /// A lookup with this key resolves only against a resource declared with the SoftKeyPublic
        /// type and the "SoftKeyRaster" id.
        /// </summary>
        public static ResourceKey SoftKeyRaster
        {
            get
            {
                if (_SoftKeyRaster == null)
                {
                    _SoftKeyRaster = new ComponentResourceKey(typeof(SoftKeyPublic), "SoftKeyRaster");
                }
                return _SoftKeyRaster;
            }
        }
        /// <summary>
        /// The five group color getters below follow the same lazy pattern, differing only in field
        /// and id letter, A through E.
        /// </summary>
        public static ResourceKey SoftKeyGroupColorABrush
        {
            get
            {
                if (_SoftKeyGroupColorABrush == null)
                {
                    _SoftKeyGroupColorABrush = new ComponentResourceKey(typeof(SoftKeyPublic), "SoftKeyGroupColorABrush");
                }
                return _SoftKeyGroupColorABrush;
            }
        }
        public static ResourceKey SoftKeyGroupColorBBrush
        {
            get
            {
                if (_SoftKeyGroupColorBBrush == null)
                {
                    _SoftKeyGroupColorBBrush = new ComponentResourceKey(typeof(SoftKeyPublic), "SoftKeyGroupColorBBrush");
                }
                return _SoftKeyGroupColorBBrush;
            }
        }
        public static ResourceKey SoftKeyGroupColorCBrush
        {
            get
            {
                if (_SoftKeyGroupColorCBrush == null)
                {
                    _SoftKeyGroupColorCBrush = new ComponentResourceKey(typeof(SoftKeyPublic), "SoftKeyGroupColorCBrush");
                }
                return _SoftKeyGroupColorCBrush;
            }
        }
        public static ResourceKey SoftKeyGroupColorDBrush
        {
            get
            {
                if (_SoftKeyGroupColorDBrush == null)
                {
                    _SoftKeyGroupColorDBrush = new ComponentResourceKey(typeof(SoftKeyPublic), "SoftKeyGroupColorDBrush");
                }
                return _SoftKeyGroupColorDBrush;
            }
        }
        public static ResourceKey SoftKeyGroupColorEBrush
        {
            get
            {
                if (_SoftKeyGroupColorEBrush == null)
                {
                    _SoftKeyGroupColorEBrush = new ComponentResourceKey(typeof(SoftKeyPublic), "SoftKeyGroupColorEBrush");
                }
                return _SoftKeyGroupColorEBrush;
            }
        }
    }
}
