/*
 * Checks the DM's settings store against a new database file: MWConfig is created, absent settings
 * read as null or Guid.Empty, values are saved and overwritten, and the same file opened by
 * connection string shows them. NonMWExpertSystemOnly_SetInstance sets a static instance, so
 * MWSettingDBProvider and DataBaseUtil both use whichever database was set last.
 */
using System;
using System.IO;
using LANRITOR.Common.OM;
using LANRITOR.Common.OMInstall;
using Midalin.MW.OM.DataAccess;
using Xunit;

namespace MWInstallManager.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void DmDatabaseFileSettingIsNullWhenAbsentThenInsertedThenUpdated()
        {
            // Yields temp/<guid>/bin/MWData.sdf; the backslashes are swapped for the platform
            // separator, so on Linux "\bin\MWData.sdf" becomes "/bin/MWData.sdf".
            string sdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + @"\bin\MWData.sdf".Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(sdf));
            try
            {
                // the registry's bare path to the DM's file, as ConfigurationHelper gives it
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.SQLCE);
                // Name is the primary key, so saving a name a second time must update its row
                // rather than insert one.
                SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);

                // the DM's settings, as Install reads and saves them
                IMWSettingProvider settings = new MWSettingDBProvider();
                // An absent setting reads as null, not as an empty string.
                Assert.Null(settings.GetValue(MWSettingEntryString.VarDomainName));
                // GetSiteGUID reads the InstallationID setting (saved below); with no row it gives
                // Guid.Empty.
                Assert.Equal(Guid.Empty, DataBaseUtil.GetSiteGUID());

                settings.SaveValue(MWSettingEntryString.VarDomainName, "var.example");
                Guid site = Guid.NewGuid();
                settings.SaveValue("InstallationID", site.ToString());
                // Second save of the same name; the read below must see the newer value.
                settings.SaveValue(MWSettingEntryString.VarDomainName, "other.example");

                // a connection string naming the same file reaches the same settings
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance("Data Source=" + sdf, DatabaseType.OML);
                // The literal name finds the row saved under MWSettingEntryString.VarDomainName,
                // so both must name the same row.
                Assert.Equal("other.example", settings.GetValue("VarDomainName"));
                Assert.Equal(site, DataBaseUtil.GetSiteGUID());
            }
            finally
            {
                // Two GetDirectoryName steps go from the file to bin to the GUID folder, which is
                // deleted with all it holds.
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(sdf)), true);
            }
        }
    }
}
