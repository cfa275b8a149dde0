using System.Xml.Serialization;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// Base of the model transformations. Equality is by reference, so a collection can tell
    /// whether the very same transformation is already in it.
    /// </summary>
    [XmlInclude(typeof(TranslationTransform))]
    [XmlInclude(typeof(RotationTransform))]
    [XmlInclude(typeof(ScaleTransform))]
    public abstract class Transformation
    {
    }
}
