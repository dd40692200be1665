using System.IO;
using System.Xml;

namespace Midalin.MW.Install.Business.Component
{
    /// <summary>
    /// what the installer knows about the components it installs (download URLs, disk space, install time), kept in an XML file:
    /// &lt;InstallSupport&gt;&lt;Group Name="MiscellaneousComponents"&gt;&lt;Product Name="UltraVNC"&gt;
    /// &lt;Setting Name="RequiredTime" Value="..." /&gt;&lt;/Product&gt;&lt;/Group&gt;&lt;/InstallSupport&gt;
    /// A setting that is missing or empty reads as null.
    /// </summary>
    public class InstallSupportXmlProvider
    {
        private readonly XmlDocument _doc = new XmlDocument();

        public InstallSupportXmlProvider(string xmlPath)
        {
            if (File.Exists(xmlPath))
            {
                _doc.Load(xmlPath);
            }
            else
            {
                _doc.AppendChild(_doc.CreateElement("InstallSupport"));
            }
        }

        public string GetSettingValue(EInstallSupportGroupName group, EInstallSupportProductName product, EInstallSupportSettingName setting)
        {
            XmlElement element = (XmlElement)_doc.DocumentElement.SelectSingleNode(string.Format(
                "Group[@Name='{0}']/Product[@Name='{1}']/Setting[@Name='{2}']", group, product, setting));
            string value = element == null ? "" : element.GetAttribute("Value");
            return value.Length == 0 ? null : value;
        }
    }
}
