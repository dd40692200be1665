using System.Collections.Generic;

namespace Midalin.MW.OM.DataAccess
{
    /// <summary>
    /// a SQL text with its named parameters (@Name), run by SqlHelperGeneric
    /// </summary>
    public class ParameterizedQuery
    {
        internal readonly string Query;
        internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public ParameterizedQuery(string query)
        {
            Query = query;
        }

        public void AddParameter(string name, object value)
        {
            Parameters[name] = value;
        }
    }
}
