using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Extensions.Lib3D
{
    /// <summary>
    /// Collection extensions of the 3D library.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items to the collection in their order.
        /// </summary>
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
