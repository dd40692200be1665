using System;
using LANRITOR.Setup;
using Midalin.MW.OM.DataAccess;

namespace Midalin.MW.OMInstall.Business.ScriptExec
{
    /// <summary>
    /// after an OM upgrade: removes the patch revisions marked expired from the OM database (MWData)
    /// </summary>
    public class DeleteAllExpiredPatchRevisions
    {
        private const string DeleteQuery = "DELETE FROM PatchRevision WHERE IsExpired = 1";

        /// <summary>
        /// a failure is logged, never thrown: the upgrade itself has already succeeded
        /// </summary>
        public static void Start(string connectionString)
        {
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(connectionString, DatabaseType.SqlServer);
                int deleted = SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery(DeleteQuery), -1);
                SetupLog.Info(string.Format("DeleteAllExpiredPatchRevisions - deleted {0} expired patch revisions.", deleted));
            }
            catch (Exception ex)
            {
                SetupLog.Warn("DeleteAllExpiredPatchRevisions - failed to delete the expired patch revisions. " + ex);
            }
        }
    }
}
