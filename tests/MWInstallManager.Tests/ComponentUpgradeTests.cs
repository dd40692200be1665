using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using Microsoft.Win32;
using Midalin.MW.Install.Business.Component;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.OMInstall.Business35.Component;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ComponentUpgradeTests : IDisposable
    {
        private const string WindowsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string ProductOptionsKey = @"SYSTEM\CurrentControlSet\Control\ProductOptions";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ComponentUpgradeTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<RegistryValues> _registry = new List<RegistryValues>();

        public void Dispose()
        {
            _registry.ForEach(values => values.Dispose());
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
            string packages = Path.Combine(Utils.GetCurrentDir(), "Packages");
            if (Directory.Exists(packages)) Directory.Delete(packages, true);
        }

        // the Windows the components read from the registry: its product type, name and version
        private void Windows(string productType, string productName, string version)
        {
            _registry.Add(new RegistryValues(ProductOptionsKey, "ProductType", productType));
            _registry.Add(new RegistryValues(WindowsKey, "ProductName", productName, "CurrentVersion", version,
                "CurrentMajorVersionNumber", null, "CurrentMinorVersionNumber", null, "CSDVersion", null));
        }

        private InstallPreferenceXmlProvider Preferences
        {
            get { return new InstallPreferenceXmlProvider(Path.Combine(_dir, "p.xml")); }
        }

        [Theory]
        [InlineData("WinNT", "Windows 7 Professional", "6.1", "wusa.exe", "Windows6.1-KB958830-x64-RefreshPkg.msu\" /quiet /norestart",
            "dism.exe", "/Online /Enable-Feature /FeatureName:NetFx3 /Quiet /NoRestart")]
        [InlineData("ServerNT", "Windows Server 2012 R2 Standard", "6.3", "dism.exe",
            "/Online /Enable-Feature /FeatureName:GroupPolicy-ServerManagement-Tools-UI /All /Quiet /NoRestart",
            "dism.exe", "/Online /Enable-Feature /FeatureName:NetFx3 /All /Quiet /NoRestart")]
        [InlineData("ServerNT", "Windows Server (R) 2008 Standard", "6.0", "ServerManagerCmd.exe", "-install GPMC",
            "dotnetfx35.exe", "/q /norestart")]
        public void GpmcAndDotNet35InstallThroughTheWindowsProgramOfTheOsWhichDoesNotStartHere(string productType, string productName,
            string version, string gpmcProgram, string gpmcArguments, string dotNetProgram, string dotNetArguments)
        {
            Windows(productType, productName, version);
            InstallSupportXmlProvider support = MWComponent.CreateSupportProvider();

            ComponentGpmc gpmc = new ComponentGpmc(Preferences, support);
            Process gpmcProcess = new Process();
            gpmc.Install(gpmcProcess);
            Assert.Equal(gpmcProgram, Path.GetFileName(gpmcProcess.StartInfo.FileName));
            Assert.EndsWith(gpmcArguments, gpmcProcess.StartInfo.Arguments);
            Assert.Contains("could not be started", gpmc.GetLastError());
            Assert.False(gpmc.RequireReboot());
            Assert.False(gpmc.IsInstallOK());
            // a workstation downloads the administration tools package (the shipped file names no URL), a server has the feature
            Assert.Equal(productType != "WinNT", gpmc.Download());

            ComponentDotNet35 dotNet = new ComponentDotNet35(Preferences, support);
            Process dotNetProcess = new Process();
            dotNet.Install(dotNetProcess);
            Assert.Equal(dotNetProgram, Path.GetFileName(dotNetProcess.StartInfo.FileName));
            Assert.Equal(dotNetArguments, dotNetProcess.StartInfo.Arguments);
            Assert.Contains("could not be started", dotNet.GetLastError());
            Assert.False(dotNet.IsInstallOK());
            Assert.Equal(dotNetProgram == "dism.exe", dotNet.Download());
        }

        [Fact]
        public void WSManIsEnabledByDismAndConfiguredByWinRMBothOfWhichFailHereAndTheComputerIsNoDomainMember()
        {
            ComponentWSMan wsMan = new ComponentWSMan(Preferences, MWComponent.CreateSupportProvider());
            Assert.True(wsMan.Download());
            Process process = new Process();
            wsMan.Install(process);
            Assert.Equal("dism.exe", Path.GetFileName(process.StartInfo.FileName));
            Assert.Contains("/FeatureName:WinRM-IIS-Ext", process.StartInfo.Arguments);
            Assert.False(wsMan.Configure());
            Assert.Contains("winrm.cmd could not be started", wsMan.GetLastError());
            Assert.False(wsMan.IsInstallOK());

            // WMI is not here: no domain, so neither the wizard nor the upgrade installs the console
            Assert.False(ComponentGpmc.IsPartOfDomain());
            Assert.False(DetectGpmcInstallationStatus.IsGpmcOK());
        }

        [Fact]
        public void UpgradeReportsAFailedGpmcAsAnErrorOrAsAManualStepAndADMUpgradeLeavesItAlone()
        {
            Windows("ServerNT", "Windows Server 2012 R2 Standard", "6.3");

            UpgradeComponent integral = new UpgradeComponent("11.0.0.0", false);
            integral.InstallGpmc(true);
            Assert.True(integral.GpmcInstallFailed);
            Assert.False(integral.RequireRebootByGpmc);
            Assert.StartsWith("Failed to install Group Policy Management Console. ", integral.FriendlyError);
            Assert.Contains("dism.exe could not be started", integral.FriendlyError);

            UpgradeComponent optional = new UpgradeComponent("11.0.0.0", false);
            optional.InstallGpmc(false);
            Assert.True(optional.GpmcInstallFailed);
            Assert.Contains("please install it manually", optional.FriendlyError);

            UpgradeComponent dm = new UpgradeComponent("11.0.0.0", true);
            dm.InstallGpmc(true);
            Assert.False(dm.GpmcInstallFailed);
            Assert.Null(dm.FriendlyError);
        }

        // sets values of an HKLM key (null deletes one) and puts back what was there
        private sealed class RegistryValues : IDisposable
        {
            private readonly string keyName;
            private readonly string createdKey;
            private readonly Dictionary<string, object> saved = new Dictionary<string, object>();

            public RegistryValues(string keyName, params string[] namesAndValues)
            {
                this.keyName = keyName;
                string[] parts = keyName.Split('\\');
                for (int i = 1; i <= parts.Length && createdKey == null; i++)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(string.Join("\\", parts, 0, i)))
                    {
                        if (key == null) createdKey = string.Join("\\", parts, 0, i);
                    }
                }
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
                {
                    for (int i = 0; i < namesAndValues.Length; i += 2)
                    {
                        saved[namesAndValues[i]] = key.GetValue(namesAndValues[i]);
                        if (namesAndValues[i + 1] == null) key.DeleteValue(namesAndValues[i], false);
                        else key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
                    }
                }
            }

            public void Dispose()
            {
                if (createdKey != null)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(createdKey, false);
                    return;
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, true))
                {
                    foreach (KeyValuePair<string, object> value in saved)
                    {
                        if (value.Value == null) key.DeleteValue(value.Key, false);
                        else key.SetValue(value.Key, value.Value);
                    }
                }
            }
        }
    }
}
