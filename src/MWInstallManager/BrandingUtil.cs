using System;
using System.IO;
using System.Xml;
using LANRITOR.Setup;

namespace MWInstallManager
{
    /// <summary>
    /// the branding the Device Manager's package brings for its tray program OMDesktop (OMDesktop.xml in the bin folder)
    /// </summary>
    public static class BrandingUtil
    {
        public const string OmDesktopXmlFileName = "OMDesktop.xml";

        /// <summary>
        /// the password a user must give to uninstall the Device Manager (element UninstallPassword); "" when none is set
        /// </summary>
        public static string ReadOmDesktopXmlAndExtractUninstallPassword(string binFolder)
        {
            string xmlFile = Path.Combine(binFolder, OmDesktopXmlFileName);
            try
            {
                if (!File.Exists(xmlFile))
                {
                    SetupLog.Warn("File does not exist - " + xmlFile);
                    return "";
                }
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlFile);
                XmlNode password = doc.SelectSingleNode("//UninstallPassword");
                return password == null ? "" : password.InnerText.Trim();
            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to read the uninstall password from " + xmlFile + ". " + ex.Message);
                return "";
            }
        }
    }
}
