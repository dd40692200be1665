/*
 * Lets XmlSerializer read and write MWSetting.xml as an array of key/value pairs.
 */
using System.Xml.Serialization;

namespace LANRITOR.Common.OMInstall
{
    /// <summary>
    /// MWSetting.xml: &lt;MWSetting&gt;&lt;Entry Key="..." Value="..." /&gt;...&lt;/MWSetting&gt;
    /// </summary>
    public class MWSetting
    {
        /// <summary>
        /// Marked XmlElement rather than XmlArray, so each Entry sits directly under the root with
        /// no wrapper element.
        /// </summary>
        [XmlElement("Entry")]
        public MWSettingEntry[] Entry { get; set; }
    }

    public class MWSettingEntry
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
