using System.IO;
using System.Xml.Serialization;

namespace MiveTra.Base.UI.Graphics.Content3D.IOWorker
{
    /// <summary>
    /// Reads the XML files of the 3D content (XmlSerializer form).
    /// </summary>
    public class XmlWorker
    {
        /// <summary>
        /// Deserializes a file.
        /// </summary>
        /// <typeparam name="T">The root type.</typeparam>
        /// <param name="file">The file.</param>
        /// <returns>The content.</returns>
        public T DeserializeXml<T>(FileInfo file)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (FileStream stream = file.OpenRead())
            {
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
