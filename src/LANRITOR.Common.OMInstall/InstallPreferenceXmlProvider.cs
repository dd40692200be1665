/*
 * Loads an OM package's install preferences into one XmlDocument when constructed. If the file is
 * absent, it starts from an empty InstallPreference root in memory, and the first write creates
 * the file. Top-level values are direct child elements of the root, read and written through
 * GetValue and SetValue. Per-product flags and settings sit in Component and Setting elements
 * found by Child under enum names. Reads never add elements; writes add what is missing, then save
 * the whole document to the path.
 */
using System.IO;
using System.Xml;

namespace LANRITOR.Common.OMInstall
{
    /// <summary>
    /// the install preferences of an OM package, kept in an XML file:
    /// &lt;InstallPreference&gt;&lt;SCMessagingUrl&gt;...&lt;/SCMessagingUrl&gt;...
    /// &lt;Component Name="OnsiteManager" AutoInstall="True"&gt;&lt;Setting Name="DestinationFolder" Value="..." /&gt;&lt;/Component&gt;&lt;/InstallPreference&gt;
    /// A missing value reads as ""; every change is saved to the file at once.
    /// </summary>
    public class InstallPreferenceXmlProvider
    {
        private readonly string _xmlPath;
        private readonly XmlDocument _doc = new XmlDocument();

        /// <summary>
        /// A file that is not well-formed XML makes Load throw here, so no provider is built from
        /// it.
        /// </summary>
        public InstallPreferenceXmlProvider(string xmlPath)
        {
            _xmlPath = xmlPath;
            if (File.Exists(xmlPath))
            {
                _doc.Load(xmlPath);
            }
            else
            {
                _doc.AppendChild(_doc.CreateElement("InstallPreference"));
            }
        }

        public bool IsDownloadedFromSC
        {
            // There is no setter, so this value comes only from the file as it was loaded.
            get { return IsTrue(GetValue("IsDownloadedFromSC")); }
        }

        public bool IsHosted
        {
            get { return IsTrue(GetValue("IsHosted")); }
            set { SetValue("IsHosted", value.ToString()); }
        }

        public string SCMessagingUrl
        {
            get { return GetValue("SCMessagingUrl"); }
            set { SetValue("SCMessagingUrl", value); }
        }

        public string VarDomainName
        {
            get { return GetValue("VarDomainName"); }
            set { SetValue("VarDomainName", value); }
        }

        public bool IsAutoInstallEnabled(EComponentProductName product)
        {
            XmlElement component = Component(product, false);
            return component != null && IsTrue(component.GetAttribute("AutoInstall"));
        }

        public void EnableAutoInstall(EComponentProductName product, bool enable)
        {
            Component(product, true).SetAttribute("AutoInstall", enable.ToString());
            _doc.Save(_xmlPath);
        }

        public string GetSettingValue(EComponentProductName product, EComponentSettingName setting)
        {
            XmlElement element = Setting(product, setting, false);
            return element == null ? "" : element.GetAttribute("Value");
        }

        public void SaveSettingValue(EComponentProductName product, EComponentSettingName setting, string value)
        {
            Setting(product, setting, true).SetAttribute("Value", value ?? "");
            _doc.Save(_xmlPath);
        }

        /// <summary>
        /// writes the preferences as they are now to another file (a copy for the setup log)
        /// </summary>
        public void CreatePreferenceXmlFile(string path)
        {
            _doc.Save(path);
        }

        /// <summary>
        /// bool.TryParse ignores case, so the "True" written by value.ToString() reads back as
        /// true; "", "1" or "yes" read as false.
        /// </summary>
        private static bool IsTrue(string value)
        {
            bool result;
            return bool.TryParse(value, out result) && result;
        }

        private string GetValue(string name)
        {
            // The name is a relative XPath, so only a direct child of the root matches, and the
            // first one wins when there are several.
            XmlNode node = _doc.DocumentElement.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }

        private void SetValue(string name, string value)
        {
            XmlNode node = _doc.DocumentElement.SelectSingleNode(name)
                ?? _doc.DocumentElement.AppendChild(_doc.CreateElement(name));
            node.InnerText = value ?? "";
            _doc.Save(_xmlPath);
        }

        private XmlElement Component(EComponentProductName product, bool create)
        {
            // Members that share a value, as SQLExpress and MicrosoftSqlExpress do, give one
            // ToString name and so address one Component.
            return Child(_doc.DocumentElement, "Component", product.ToString(), create);
        }

        private XmlElement Setting(EComponentProductName product, EComponentSettingName setting, bool create)
        {
            XmlElement component = Component(product, create);
            // With create false, a missing Component stops here, so GetSettingValue returns "" and
            // the document is not changed.
            return component == null ? null : Child(component, "Setting", setting.ToString(), create);
        }

        private XmlElement Child(XmlElement parent, string element, string name, bool create)
        {
            XmlElement child = (XmlElement)parent.SelectSingleNode(string.Format("{0}[@Name='{1}']", element, name));
            // Only writes pass create true; a new element gets just its Name, e.g. <Setting
            // Name="DestinationFolder" />, and the caller then sets Value.
            if (child == null && create)
            {
                child = (XmlElement)parent.AppendChild(_doc.CreateElement(element));
                child.SetAttribute("Name", name);
            }
            return child;
        }
    }
}
