/*
 * Two IMWSettingProvider implementations read and write string settings by key.
 * MWSettingDBProvider passes each call straight to the MW config through OMCommonDataProvider.
 * MWSettingXMLProvider reads an XML file once, in its constructor, keeps the resulting MWSetting
 * object, and answers every lookup from that object. Because of this, a read sees values saved
 * through the same instance, but not edits made to the file later by other code.
 */
using System.IO;
using System.Text;
using System.Xml;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Common.OMInstall;
using System.Xml.Serialization;

namespace LANRITOR.Common.OM
{
	public class MWSettingDBProvider : IMWSettingProvider
	{
        #region IMWSettingProvider Members

        public string GetValue(string strKey)
        {
            return OMCommonDataProvider.GetValueFromMWConfig(strKey);
        }

        public void SaveValue(string strKey, string strValue)
        {
            OMCommonDataProvider.SetValueInMWConfig(strKey, strValue);
        }

        #endregion

    }

    public class MWSettingXMLProvider : IMWSettingProvider
    {
        MWSetting _MWSetting = null;
        string _strMWSettingPath = "";

        /// <summary>
        /// The file is read here, so a missing or malformed file throws from the constructor rather
        /// than on the first GetValue.
        /// </summary>
        public MWSettingXMLProvider(string strMWSettingXmlPath)
        {
            _strMWSettingPath = strMWSettingXmlPath;

            XmlSerializer ser = new XmlSerializer(typeof(LANRITOR.Common.OMInstall.MWSetting));
            using (XmlReader reader = XmlReader.Create(_strMWSettingPath))
            {
                _MWSetting = (LANRITOR.Common.OMInstall.MWSetting)ser.Deserialize(reader);
            }
        }
        

        #region IMWSettingProvider Members

        /// <summary>
        /// Linear scan for the first entry whose key matches exactly, case included. An unknown key
        /// gives an empty string.
        /// </summary>
        public string GetValue(string strKey)
        {
            string strValue = "";
            foreach(MWSettingEntry entry in _MWSetting.Entry)
            {
                if (entry.Key == strKey)           
                {
                    strValue = entry.Value;
                    break;
               }
            }

            return strValue;
        }

        /// <summary>
        /// Only existing entries are updated and no entry is ever added, so an unknown key changes
        /// nothing and writes nothing.
        /// </summary>
        public void SaveValue(string strKey, string strValue)
        {
            for (int i = 0; i < _MWSetting.Entry.Length; i++)
            {
                if (_MWSetting.Entry[i].Key == strKey)
                {
                    _MWSetting.Entry[i].Value = strValue;

                    // written once serialized: a failed serialization leaves the file as it was
                    MemoryStream stream = new MemoryStream();
                    TextWriter writer = new StreamWriter(stream, new UTF8Encoding());
                    XmlSerializer ser = new XmlSerializer(typeof(LANRITOR.Common.OMInstall.MWSetting));
                    ser.Serialize(writer, _MWSetting);

                    // Closing the writer flushes the UTF-8 text into the memory stream before its
                    // bytes are taken. The whole file is then rewritten from the object in memory.
                    writer.Close();
                    File.WriteAllBytes(_strMWSettingPath, stream.ToArray());

                    break;
                }
            }
        }

        #endregion
       
    }
}
