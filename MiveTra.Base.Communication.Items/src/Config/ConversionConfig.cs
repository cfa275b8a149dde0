using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Base class for the elements of Collection "Conversions"
    /// </summary>
    public abstract class ConversionBaseConfig {
        /// <summary>
        /// The unique identifier of this conversion: in the case of 'e3' class or enum type names, in the case of 'Factor' a simple name,
        /// in any case besides same semantic items references by different interfaces should maintain a same id.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Configuration of a conversion based on a simple factor and an optional offset
    /// </summary>
    [XmlType("byFactor")]
    public class ConversionByFactor : ConversionBaseConfig {
        /// <summary>
        /// The conversion will be done according to f(x)...<code>x *  Factor + Offset</code>and
        /// g(x)...<code>(x - Offset) / Factor</code>.
        /// </summary>
        [XmlAttribute("factor")]
        public double Factor { get; set; }
        /// <summary>
        /// The conversion will be done according to f(x)...<code>x *  Factor + Offset</code>and
        /// g(x)...<code>(x - Offset) / Factor</code>.
        /// </summary>
        [XmlAttribute("offset")]
        public double Offset { get; set; }
    }

    /// <summary>
    /// Configuration of a conversion based on an assembly name and a class name
    /// </summary>
    [XmlType("byAssembly")]
    public class ConversionByAssembly : ConversionBaseConfig {
        /// <summary>
        /// The assemb from which in order to have a converter pair {f,g} of functions, in which
        /// the parameter and the return value of f are convertible from your inner type to a variable of an enum
        /// type (immediately retrievable by the ItemManager) without explicit conversion.
        /// </summary>
        [XmlAttribute("file")]
        public string Assembly { get; set; }
        /// <summary>
        /// The class type name <em>without</em> leading assembly namespace, as described in <see cref="Assembly"/>.
        /// For a class  with the <em>Full type name</em> <code>MyOrg.Base.Jobs.e3.PartConverter</code>,
        /// the attribute <see cref="Assembly"/> would have a value of 'Jobs, Version=1.2.2.0, Culture=neutral, PublicKeyToken=b62cadb1410f3a0d' 
        /// and this attribute class='MyOrg.Base.Jobs.e3.PartConverter'. 
        /// </summary>
        [XmlAttribute("class")]
        public string TypeName { get; set; }
    }

    /// <summary>
    /// Groups all configurations of known converters
    /// </summary>
    [XmlInclude(typeof(ConversionByFactor))]
    [XmlInclude(typeof(ConversionByAssembly))]
    public class ConversionConfigCollection : Collection<ConversionBaseConfig> { }
}
