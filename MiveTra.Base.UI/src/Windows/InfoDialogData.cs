using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Plain data for the about dialog.
    /// </summary>
    public class InfoDialogData
    {
        /// <summary>
        /// Components and Licenses are created on first read, so their getters never return null.
        /// With no setters, callers fill them in place.
        /// </summary>
        private IDictionary<string, string> _Components;
        private IList<string> _Licenses;

        /// <summary>
        /// Application name
        /// </summary>
        public string ApplicationName { get; set; }

        public string Company { get; set; }

        /// <summary>
        /// Version of the application
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Release year of the current version
        /// </summary>
        public int ReleaseYear { get; set; }

        /// <summary>
        /// A brush (e.g. a DrawingBrush or ImageBrush) that should be displayed in the "About box"
        /// </summary>
        public DrawingBrush IconBrush { get; set; }

        /// <summary>
        /// A list of Components, usually in the form of "key == value" where value is the version number of the referenced
        /// assembly (e.g. "MiveTra.Base ==  1.0.0.42)
        /// </summary>
        public IDictionary<string, string> Components { get { return _Components ?? (_Components = new Dictionary<string, string>()); } }

        /// <summary>
        /// A list of licenses to be displayed in the lower right edge of this dialog. Can be URLs or version numbers.
        /// </summary>
        public IList<string> Licenses { get { return _Licenses ?? (_Licenses = new List<string>()); } }
    }
}
