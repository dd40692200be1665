namespace LANRITOR.Common.OMInstall
{
    public enum EComponentProductName
    {
        OnsiteManager,
        SQLExpress,
        // the SQL Express component reads what the wizard saves under SQLExpress
        MicrosoftSqlExpress = SQLExpress,
        SQLExpressManagementStudio,
        MBSA
    }
}
