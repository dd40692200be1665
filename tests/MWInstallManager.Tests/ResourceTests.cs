using System;
using MWInstallManager;
using MWInstallManager.OMInstallUI;
using MWInstallManager.OMInstallUI.Assets;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void KeyResolvesToEmbeddedTextAndFailedLookupGivesEmpty()
        {
            var resources = new MWInstallResourceManager();
            Assert.Equal("Checking the environment...", resources.GetString("IDS_CheckingEnvironment"));
            // An unknown key yields null, while a null key yields the empty string.
            Assert.Null(resources.GetString("IDS_NoSuchKey"));
            Assert.Equal("", resources.GetString(null));
        }

        [Fact]
        public void WizardStepLabelsAndMessagesResolve()
        {
            // the wizard's menu measures the MasterPage label of every step (OMInstallUIViewModel.MenuColumnWidth)
            foreach (InstallStep step in Enum.GetValues(typeof(InstallStep)))
            {
                Assert.False(string.IsNullOrEmpty(ResourceWrapper.MasterPageResourceManager.GetString(step.ToString())), step.ToString());
            }
            Assert.False(string.IsNullOrEmpty(ResourceWrapper.FinishedControlResourceManager.GetString("InstallationCancelled")));
            Assert.False(string.IsNullOrEmpty(ResourceWrapper.RegistrationControlResourceManager.GetString("RegisteringWithServiceCenter")));
            Assert.False(string.IsNullOrEmpty(CommunicationSettingsControl.CommunicatingWithServiceCenter));
            // The format must put the site name into the text at its one placeholder.
            Assert.Contains("Site-7", string.Format(FinishedControl.OnsiteManagerNameInServiceCenter, "Site-7"));
        }
    }
}
