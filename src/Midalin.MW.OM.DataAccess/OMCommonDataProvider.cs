using System;

namespace Midalin.MW.OM.DataAccess
{
    /// <summary>
    /// the MWConfig settings table (Name, Value) of the OM and DM databases
    /// </summary>
    public static class OMCommonDataProvider
    {
        /// <returns>the setting's value; null when MWConfig has no such setting</returns>
        public static string GetValueFromMWConfig(string name)
        {
            ParameterizedQuery query = new ParameterizedQuery("SELECT Value FROM MWConfig WHERE Name = @Name");
            query.AddParameter("@Name", name);
            object value = SqlHelperGeneric.ExecuteScalar(query);
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        /// <summary>
        /// updates the setting, or inserts it when MWConfig has none by that name
        /// </summary>
        public static void SetValueInMWConfig(string name, string value)
        {
            ParameterizedQuery update = new ParameterizedQuery("UPDATE MWConfig SET Value = @Value WHERE Name = @Name");
            update.AddParameter("@Name", name);
            update.AddParameter("@Value", value);
            if (SqlHelperGeneric.ExecuteNonQuery(update, -1) == 0)
            {
                ParameterizedQuery insert = new ParameterizedQuery("INSERT INTO MWConfig (Name, Value) VALUES (@Name, @Value)");
                insert.AddParameter("@Name", name);
                insert.AddParameter("@Value", value);
                SqlHelperGeneric.ExecuteNonQuery(insert, -1);
            }
        }
    }
}
