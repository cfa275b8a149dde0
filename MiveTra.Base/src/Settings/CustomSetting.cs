namespace MiveTra.Base.Settings
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a custom application setting.
    /// </summary>
    [Serializable]
    public class CustomSetting : ISettingObject
    {
        /// <summary>
        /// Gets or sets the structure path of the setting.
        /// </summary>
        /// <value>The structure path of the setting.</value>
        [XmlAttribute("path")]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the key of the setting.
        /// </summary>
        /// <value>The key of the setting.</value>
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the description of the setting.
        /// </summary>
        /// <value>The description of the setting.</value>
        [XmlAttribute("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the value of the setting.
        /// </summary>
        /// <value>The value of the setting.</value>
        [XmlElement("Byte", typeof(byte))]
        [XmlElement("Int", typeof(int))]
        [XmlElement("Long", typeof(long))]
        [XmlElement("TextArray", typeof(string[]))]
        [XmlElement("Xml", typeof(System.Xml.XmlDocument))]
        [XmlElement("Char", typeof(char))]
        [XmlElement("Text", typeof(string))]
        [XmlElement("DecimalArray", typeof(decimal[]))]
        [XmlElement("Flag", typeof(bool))]
        [XmlElement("Float", typeof(float))]
        [XmlElement("Double", typeof(double))]
        [XmlElement("Decimal", typeof(decimal))]
        [XmlElement("Data", typeof(byte[]))]
        [XmlElement("Value")]
        [XmlElement("Flags", typeof(bool[]))]
        [XmlElement("LongArray", typeof(long[]))]
        [XmlElement("DoubleArray", typeof(double[]))]
        [XmlElement("IntArray", typeof(int[]))]
        [XmlElement("FloatArray", typeof(float[]))]
        public object Value { get; set; }
    }
}
