using System;
using System.Linq;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Threading;
using LANRITOR.Setup;

namespace MWInstallManager
{
    /// <summary>
    /// the resource retrieval helper class
    /// </summary>
    public class MWInstallResourceManager
    {
        private ResourceManager m_resource;

        /// <summary>
        /// the resource manager's constructor
        /// </summary>
        public MWInstallResourceManager()            
        {
            // Base name must match the one in MWInstallManagerStrings so both read the same
            // embedded string table.
            m_resource = new ResourceManager("MWInstallManager.MWInstallManagerStrings", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// get the string from resource
        /// </summary>
        /// <param name="strString">the string name in resource</param>
        /// <returns>the specified string</returns>
        public string GetString(string strString)
        {
            string strTemp = "";

            try
            {
                // Uses the current thread's UI culture; a name not found returns null rather than
                // an empty string.
                strTemp = m_resource.GetString(strString, Thread.CurrentThread.CurrentUICulture);
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and returns an empty string, so callers never see the
                // exception.
                strTemp = "";
                SetupLog.Fatal("GetString() exception for " + strString + Environment.NewLine + ex.ToString());
            }

            return strTemp;            
        }
    }
}
