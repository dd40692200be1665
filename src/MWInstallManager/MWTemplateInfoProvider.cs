/*
 * Reads an XML file of key/value template entries into memory once, in the constructor, and then
 * answers key lookups from that copy without touching the file again. A file that cannot be opened
 * or deserialized makes the constructor throw.
 */
using LANRITOR.Common.OMInstall;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace MWInstallManager
{
    class MWTemplateInfoProvider
    {
        MWTemplateInfo _MWTemplateInfo;
        string _strMWTemplateInfoPath = "";

        public MWTemplateInfoProvider(string strMWTemplateInfoXmlPath)
        {
            _strMWTemplateInfoPath = strMWTemplateInfoXmlPath;

            XmlSerializer MWTemplateInfoSerializer = new XmlSerializer(typeof(MWTemplateInfo));
            using (XmlReader reader = XmlReader.Create(_strMWTemplateInfoPath))
            {
                _MWTemplateInfo = (MWTemplateInfo)MWTemplateInfoSerializer.Deserialize(reader);
            }            
        }

        /// <summary>
        /// Scans the entries in order and returns the value of the first entry whose key matches
        /// exactly, with a case-sensitive comparison, so later duplicates are ignored; an unknown
        /// key yields an empty string.
        /// </summary>
        public string GetValue(string strKey)
        {
            string strTemp = "";

            foreach (MWTemplateInfoEntry entry in _MWTemplateInfo.Entry)
            {
                if (entry.Key == strKey)
                {
                    strTemp = entry.Value;
                    break;
                }
            }

            return strTemp;
        }
    }
}
