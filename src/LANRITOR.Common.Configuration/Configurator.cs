using System.IO;
using System.Xml;
using LANRITOR.Common;

namespace LANRITOR.Common.Configuration
{
    /// <summary>
    /// Reads and writes the settings of the Expert System service in its MWExpertSystem.exe.config, in the bin
    /// folder of the installation. A section such as "MW/Primary" holds add elements of key and value.
    /// </summary>
    public class Configurator
    {
        private readonly string configFile = Path.Combine(Utils.GetOMInstallPath(), "bin", "MWExpertSystem.exe.config");

        /// <summary>
        /// the value of the key in the section; null when the key is absent. FileNotFoundException without the file.
        /// </summary>
        public string GetKey(string section, string key)
        {
            XmlElement entry = FindEntry(Load(), section, key);
            return entry == null ? null : entry.GetAttribute("value");
        }

        /// <summary>
        /// sets the value of the key in the section, adding the key when absent; the section must be there
        /// </summary>
        public void SetKey(string section, string key, string value)
        {
            XmlDocument doc = Load();
            XmlElement entry = FindEntry(doc, section, key);
            if (entry == null)
            {
                XmlNode sectionNode = doc.SelectSingleNode("/configuration/" + section);
                if (sectionNode == null)
                {
                    throw new XmlException(string.Format("Section {0} not found in {1}", section, configFile));
                }
                entry = doc.CreateElement("add");
                entry.SetAttribute("key", key);
                sectionNode.AppendChild(entry);
            }
            entry.SetAttribute("value", value);
            doc.Save(configFile);
        }

        private XmlDocument Load()
        {
            if (!File.Exists(configFile))
            {
                throw new FileNotFoundException("Configuration file not found.", configFile);
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(configFile);
            return doc;
        }

        private static XmlElement FindEntry(XmlDocument doc, string section, string key)
        {
            return (XmlElement)doc.SelectSingleNode(string.Format("/configuration/{0}/add[@key='{1}']", section, key));
        }
    }
}
