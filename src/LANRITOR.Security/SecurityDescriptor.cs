using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace LANRITOR.Security
{
    /// <summary>
    /// access control lists of the OM's folders and files
    /// </summary>
    public static class SecurityDescriptor
    {
        /// <summary>
        /// grants the account ("DOMAIN\user" or "MACHINE\user") Modify on the folder, inherited by what it holds, or on the file
        /// </summary>
        public static void SetFolderSecurity(string path, string accountName)
        {
            NTAccount account = new NTAccount(accountName);
            // Anything that is not an existing folder is handled as a file, so a missing path
            // throws from File.GetAccessControl.
            if (Directory.Exists(path))
            {
                DirectorySecurity security = Directory.GetAccessControl(path);
                // The rule is added beside the existing entries, which remain in place.
                security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                Directory.SetAccessControl(path, security);
            }
            else
            {
                FileSecurity security = File.GetAccessControl(path);
                // A file gets no inheritance flags.
                security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Modify, AccessControlType.Allow));
                File.SetAccessControl(path, security);
            }
        }
    }
}
