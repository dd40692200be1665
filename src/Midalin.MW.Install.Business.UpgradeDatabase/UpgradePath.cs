using System;
using System.IO;
using LANRITOR.Common;

namespace Midalin.MW.Install.Business.UpgradeDatabase
{
    /// <summary>
    /// where the database upgrade of a product is described: beside the installer, DBUpgrade\&lt;product&gt;\ holds one
    /// XML per release the database can be upgraded from, named by that release (major.minor.build, e.g. 11.1.0.xml).
    /// The XML lists the scripts to run, in order: &lt;DBUpgrade&gt;&lt;Script File="..." /&gt;...&lt;/DBUpgrade&gt;,
    /// each path relative to the XML's folder.
    /// </summary>
    public class UpgradePath
    {
        public const string UpgradeFolderName = "DBUpgrade";

        private readonly DBProductInitial product;

        public UpgradePath(DBProductInitial product)
        {
            this.product = product;
        }

        public string UpgradeFolder
        {
            get { return Path.Combine(Utils.GetCurrentDir(), UpgradeFolderName, product.ToString()); }
        }

        /// <param name="databaseVersion">the version the database records (VersionNumber.BuildNumber of MWConfig)</param>
        /// <returns>the upgrade XML for the release of that version; "" when this installer cannot upgrade it</returns>
        public string GetDBUpgradeXmlPathForSQL(string databaseVersion)
        {
            Version version;
            if (!Version.TryParse(databaseVersion, out version))
            {
                return "";
            }

            string release = string.Format("{0}.{1}.{2}", version.Major, version.Minor, Math.Max(version.Build, 0));
            string xmlPath = Path.Combine(UpgradeFolder, release + ".xml");
            return File.Exists(xmlPath) ? xmlPath : "";
        }
    }
}
