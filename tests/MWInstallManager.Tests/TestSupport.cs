/*
 * Gives tests a free loopback port and an executable shell script, and provides two disposable
 * guards that restore machine state. One guard covers values in an HKLM registry key and the other
 * covers the InstallPreference.xml file beside the program. Each guard captures the current state
 * in its constructor, so it must be created before the test makes its change. RegistryValues works
 * two ways: construct it and let the caller write the values, or call Set, which records the
 * values and then writes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LANRITOR.Common;
using Microsoft.Win32;

namespace MWInstallManager.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// a loopback port nothing listens on now
        /// </summary>
        internal static int FreePort()
        {
            // Port 0 lets the operating system choose an unused loopback port. The listener is
            // stopped before returning, so the number comes back unbound.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// writes a shell script that this machine can start as a program (a stand-in for an installer .exe)
        /// </summary>
        internal static void WriteScript(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body);
            // chmod +x marks the file executable. The path is quoted so that spaces in it survive.
            using (System.Diagnostics.Process chmod = System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\""))
            {
                // Waiting ensures the mode is set before the caller tries to start the script.
                chmod.WaitForExit();
            }
        }
    }

    /// <summary>
    /// puts back the values a test changes in an HKLM key, or removes the keys it created
    /// </summary>
    internal sealed class RegistryValues : IDisposable
    {
        /// <summary>
        /// Maps each value name to the value it had when constructed. A null entry means the value
        /// was absent, so Dispose deletes it.
        /// </summary>
        private readonly Dictionary<string, object> saved = new Dictionary<string, object>();
        private readonly string keyName;
        /// <summary>
        /// Holds the shallowest part of keyName that did not exist at construction, or null if the
        /// whole path already existed.
        /// </summary>
        private readonly string createdKey;

        public RegistryValues(string keyName, params string[] names)
        {
            this.keyName = keyName;
            string[] parts = keyName.Split('\\');
            // Opens each prefix of the path in turn and stops at the first missing one. For
            // "A\B\C" where only A exists, i=1 opens "A" and i=2 finds "A\B" null, so createdKey
            // becomes "A\B". Values are recorded only when the full path exists.
            for (int i = 1; i <= parts.Length && createdKey == null; i++)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(string.Join("\\", parts, 0, i)))
                {
                    if (key == null)
                    {
                        createdKey = string.Join("\\", parts, 0, i);
                    }
                    else if (i == parts.Length)
                    {
                        foreach (string name in names)
                        {
                            saved[name] = key.GetValue(name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// sets the values given as name, value pairs (null deletes one), to be put back on Dispose
        /// </summary>
        public static RegistryValues Set(string keyName, params string[] namesAndValues)
        {
            // Names sit at the even indexes. For ("Path", "x", "Mode", null), this records Path
            // and Mode.
            RegistryValues values = new RegistryValues(keyName, namesAndValues.Where((s, i) => i % 2 == 0).ToArray());
            // CreateSubKey opens the key or creates any missing part. This runs after the
            // constructor has noted what was missing.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    if (namesAndValues[i + 1] == null)
                    {
                        // Passing false means no exception is thrown when the value is already
                        // absent.
                        key.DeleteValue(namesAndValues[i], false);
                    }
                    else
                    {
                        key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
                    }
                }
            }
            return values;
        }

        public void Dispose()
        {
            // If part of the path was created, deleting that subtree removes everything the test
            // added, so there is nothing to restore.
            if (createdKey != null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(createdKey, false);
                return;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, true))
            {
                foreach (KeyValuePair<string, object> value in saved)
                {
                    // A null value means it did not exist before, so it is removed rather than
                    // written back.
                    if (value.Value == null)
                    {
                        key.DeleteValue(value.Key, false);
                    }
                    else
                    {
                        key.SetValue(value.Key, value.Value);
                    }
                }
            }
        }
    }

    // the install preferences beside the installer (InstallPreference.xml), put back as they were
    internal sealed class PreferenceFile : IDisposable
    {
        private readonly string path = Path.Combine(Utils.GetCurrentDir(), "InstallPreference.xml");
        private readonly string saved;

        public PreferenceFile()
        {
            // A null here records that no file existed, so Dispose deletes whatever file the test
            // wrote instead of restoring text.
            saved = File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void Dispose()
        {
            if (saved == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, saved);
            }
        }
    }
}
