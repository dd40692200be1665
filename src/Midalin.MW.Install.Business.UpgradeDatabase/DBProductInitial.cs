namespace Midalin.MW.Install.Business.UpgradeDatabase
{
    /// <summary>
    /// the database whose upgrade scripts UpgradePath looks up; its name is the scripts' folder
    /// </summary>
    public enum DBProductInitial
    {
        // the OM's MWData on SQL Server (Express)
        SqlOm
    }
}
