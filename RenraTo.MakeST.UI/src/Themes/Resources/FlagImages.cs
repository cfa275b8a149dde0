/*
 * Supplies the ComponentResourceKey values for the flag images, so XAML and code can look up the
 * same resource entries. Every property builds its key from this type and a fixed name through
 * Key, and the name alone tells one flag from another.
 */
using System.Windows;

namespace RenraTo.MakeST.UI.Themes.Resources
{
    /// <summary>
    /// Resource keys of the flag brushes in Themes/Resources/Images/FlagImages.xaml.
    /// </summary>
    public static class FlagImages
    {
        /// <summary>
        /// Each property name equals its key string. Renaming or adding one needs the same name in
        /// the resource dictionary, including spellings such as Hungaria and Portugese, or the
        /// lookup finds nothing.
        /// </summary>
        public static ComponentResourceKey GermanImage { get { return Key("GermanImage"); } }
        public static ComponentResourceKey Denmark { get { return Key("Denmark"); } }
        public static ComponentResourceKey Bulgaria { get { return Key("Bulgaria"); } }
        public static ComponentResourceKey Czech { get { return Key("Czech"); } }
        public static ComponentResourceKey Greek { get { return Key("Greek"); } }
        public static ComponentResourceKey Spain { get { return Key("Spain"); } }
        public static ComponentResourceKey Finnish { get { return Key("Finnish"); } }
        public static ComponentResourceKey France { get { return Key("France"); } }
        public static ComponentResourceKey Hebrew { get { return Key("Hebrew"); } }
        public static ComponentResourceKey Hungaria { get { return Key("Hungaria"); } }
        public static ComponentResourceKey Italia { get { return Key("Italia"); } }
        public static ComponentResourceKey Japan { get { return Key("Japan"); } }
        public static ComponentResourceKey Netherlands { get { return Key("Netherlands"); } }
        public static ComponentResourceKey Poland { get { return Key("Poland"); } }
        public static ComponentResourceKey Portugese { get { return Key("Portugese"); } }
        public static ComponentResourceKey Russia { get { return Key("Russia"); } }
        public static ComponentResourceKey Sweden { get { return Key("Sweden"); } }
        public static ComponentResourceKey Turkey { get { return Key("Turkey"); } }
        public static ComponentResourceKey Chinese { get { return Key("Chinese"); } }
        public static ComponentResourceKey English { get { return Key("English"); } }
        public static ComponentResourceKey Norwegian { get { return Key("Norwegian"); } }

        private static ComponentResourceKey Key(string name)
        {
            // A new key is built on every access. ComponentResourceKey compares by type and
            // resource id, so a fresh instance still finds the entry defined with the same type
            // and name.
            return new ComponentResourceKey(typeof(FlagImages), name);
        }
    }
}
