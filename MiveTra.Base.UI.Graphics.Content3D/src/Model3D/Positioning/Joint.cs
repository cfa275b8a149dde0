using System.Xml.Serialization;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// Base of the joints that let a component move.
    /// </summary>
    [XmlInclude(typeof(LinearJoint))]
    [XmlInclude(typeof(AngularJoint))]
    public abstract class Joint
    {
    }
}
