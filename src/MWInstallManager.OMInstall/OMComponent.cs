/*
 * Serves as the base for the install components. It adds only a resource manager, created on the
 * first call and then reused by that instance, over the MWInstallManager.MWInstallManagerStrings
 * resources in the executing assembly; the components read their localized IDS_ messages from it.
 */
using System.Resources;
using Midalin.MW.Install.Business.Component;
using LANRITOR.Common.OMInstall;
using System.Reflection;

namespace MWInstallManager.OMInstall
{
    public abstract class OMComponent : MWComponent
    {
        ResourceManager _resourcemanager;

        public OMComponent(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider supportProvider)
            : base(preferenceProvider, supportProvider)
        {
        }

        public override System.Resources.ResourceManager GetInstallResourceManager()
        {
            if (_resourcemanager == null)
            {
                _resourcemanager = new ResourceManager("MWInstallManager.MWInstallManagerStrings", Assembly.GetExecutingAssembly());
            }
            return _resourcemanager;
        }
    }
}
