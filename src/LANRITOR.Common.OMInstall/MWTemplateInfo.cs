using System.Xml.Serialization;

namespace LANRITOR.Common.OMInstall
{
    /// <summary>
    /// MWTempalteInfo.xml of a package: &lt;MWTemplateInfo&gt;&lt;Entry Key="..." Value="..." /&gt;...&lt;/MWTemplateInfo&gt;
    /// </summary>
    public class MWTemplateInfo
    {
        [XmlElement("Entry")]
        public MWTemplateInfoEntry[] Entry { get; set; }
    }

    public class MWTemplateInfoEntry
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
