/*
 * Keeps the proxy settings as strings under one registry key. LoadSettings and PersistSettings
 * both use the key's 64-bit redirected form, so each sees what the other writes.
 * BuildDefaultWebProxy uses only the in-memory properties, so LoadSettings must run first for the
 * stored values to count.
 */
using System;
using System.Net;

namespace LANRITOR.Common
{
    /// <summary>
    /// the proxy the Managed Workplace products reach the Service Center through, kept in the registry
    /// </summary>
    public class ProxyConfiguration
    {
        private const string RegKeyManagedWorkplace = @"Software\QuaveNo\Managed Workplace";

        public bool EnableProxy { get; set; }
        public string ServerAddress { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public AuthenticationSchemes AuthenticationType { get; set; }

        public void LoadSettings()
        {
            string key = Utils.RegistryRedirectionFor64bitMode(RegKeyManagedWorkplace);
            bool enableProxy;
            // Only text that bool.TryParse reads as true turns the proxy on, such as "True" or
            // "true". An unparsable value such as "1", or an empty one, leaves it off.
            EnableProxy = bool.TryParse(Utils.ReadRegistryValue(key, "ProxyEnabled"), out enableProxy) && enableProxy;
            ServerAddress = Utils.ReadRegistryValue(key, "ProxyServerAddress");
            UserName = Utils.ReadRegistryValue(key, "ProxyUserName");
            Password = Utils.ReadRegistryValue(key, "ProxyPassword");
            AuthenticationSchemes authenticationType;
            // This parse is case-sensitive, so "Ntlm" parses but "ntlm" falls back to Anonymous.
            AuthenticationType = Enum.TryParse(Utils.ReadRegistryValue(key, "ProxyAuthenticationType"), out authenticationType)
                ? authenticationType : AuthenticationSchemes.Anonymous;
        }

        public void PersistSettings()
        {
            string key = Utils.RegistryRedirectionFor64bitMode(RegKeyManagedWorkplace);
            // Written by bool.ToString as "True" or "False", which LoadSettings parses back.
            Utils.WriteRegistryValue(key, "ProxyEnabled", EnableProxy.ToString());
            Utils.WriteRegistryValue(key, "ProxyServerAddress", ServerAddress ?? "");
            Utils.WriteRegistryValue(key, "ProxyUserName", UserName ?? "");
            Utils.WriteRegistryValue(key, "ProxyPassword", Password ?? "");
            Utils.WriteRegistryValue(key, "ProxyAuthenticationType", AuthenticationType.ToString());
        }

        /// <summary>
        /// the configured proxy, with the credentials unless it is anonymous; the system's proxy when none is configured
        /// </summary>
        public IWebProxy BuildDefaultWebProxy()
        {
            if (!EnableProxy)
            {
                return WebRequest.DefaultWebProxy;
            }
            WebProxy proxy = new WebProxy(ServerAddress);
            // Anonymous and None both mean no credentials. Any other scheme, such as Ntlm,
            // attaches UserName and Password.
            if (AuthenticationType != AuthenticationSchemes.Anonymous && AuthenticationType != AuthenticationSchemes.None)
            {
                proxy.Credentials = new NetworkCredential(UserName, Password);
            }
            return proxy;
        }
    }
}
