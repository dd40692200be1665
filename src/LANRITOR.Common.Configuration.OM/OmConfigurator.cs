namespace LANRITOR.Common.Configuration.OM
{
    public static class OmConfigurator
    {
        /// <summary>
        /// the Onsite Manager's database connection string, from MWExpertSystem.exe.config
        /// </summary>
        public static string GetConnectionString()
        {
            return new Configurator().GetKey("MW/Primary", "DataConnectionString");
        }
    }
}
