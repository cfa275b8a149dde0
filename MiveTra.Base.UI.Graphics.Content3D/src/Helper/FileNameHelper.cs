using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using MiveTra.Base.UI.Graphics.Content3D.Enums;

namespace MiveTra.Base.UI.Graphics.Content3D.Helper
{
    /// <summary>
    /// Finds the files of the 3D content: machine files ("name.xml") and external 3D models
    /// ("name" plus one of <see cref="ExternalContentExtensions"/>). Each search path is searched
    /// in its order, first in its subfolder named after <see cref="AppContext"/> (when set), then
    /// itself; the application folder comes last.
    /// </summary>
    public static class FileNameHelper
    {
        /// <summary>
        /// The extension of machine files.
        /// </summary>
        public const string SerializationExtension = ".xml";

        /// <summary>
        /// The search paths, in the order they were added.
        /// </summary>
        private static readonly Collection<string> _Component3DSearchPaths = new Collection<string>();

        /// <summary>
        /// The extensions of external 3D models, in the order they are tried.
        /// </summary>
        public static readonly ReadOnlyCollection<string> ExternalContentExtensions =
            new ReadOnlyCollection<string>(new[] { ".3ds", ".stl", ".obj", ".objz", ".lwo", ".off", ".ply" });

        /// <summary>
        /// Gets or sets the application context; its name is the subfolder searched first.
        /// </summary>
        public static AppContextType AppContext { get; set; }

        /// <summary>
        /// Gets the search paths for 3D content; callers only append.
        /// </summary>
        public static Collection<string> Component3DSearchPaths
        {
            get { return _Component3DSearchPaths; }
        }

        /// <summary>
        /// Gets the file of an external 3D model: the first existing file of the name (as given,
        /// or with one of the model extensions) in the search folders; when none exists, the file
        /// the name would have in the first folder. Null for an empty name.
        /// </summary>
        /// <param name="name">The model name.</param>
        /// <returns>The file, or null.</returns>
        public static FileInfo GetFileInfoForExternalContent(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var candidates = new List<string> { name };
            foreach (string extension in ExternalContentExtensions)
            {
                candidates.Add(name + extension);
            }

            return FindFile(candidates);
        }

        /// <summary>
        /// Gets the machine file of a name: the first existing "name.xml" in the search folders;
        /// when none exists, the file it would have in the first folder. Never null.
        /// </summary>
        /// <param name="name">The machine name.</param>
        /// <returns>The file.</returns>
        public static FileInfo GetFileInfoForSerializationOutput(string name)
        {
            string fileName = name.EndsWith(SerializationExtension, StringComparison.OrdinalIgnoreCase) ? name : name + SerializationExtension;
            return FindFile(new[] { fileName });
        }

        /// <summary>
        /// Gets the first existing file of the candidates in the search folders, else the first
        /// candidate in the first folder.
        /// </summary>
        private static FileInfo FindFile(IList<string> candidates)
        {
            List<string> folders = GetSearchFolders();
            foreach (string folder in folders)
            {
                foreach (string candidate in candidates)
                {
                    string path = Path.Combine(folder, candidate);
                    if (File.Exists(path))
                    {
                        return new FileInfo(path);
                    }
                }
            }

            return new FileInfo(Path.Combine(folders[0], candidates[0]));
        }

        /// <summary>
        /// Gets the folders to search, in order.
        /// </summary>
        private static List<string> GetSearchFolders()
        {
            var folders = new List<string>();
            var paths = new List<string>(_Component3DSearchPaths) { AppDomain.CurrentDomain.BaseDirectory };
            foreach (string path in paths)
            {
                if (AppContext != AppContextType.None)
                {
                    folders.Add(Path.Combine(path, AppContext.ToString()));
                }

                folders.Add(path);
            }

            return folders;
        }
    }
}
