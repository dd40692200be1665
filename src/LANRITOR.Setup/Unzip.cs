/*
 * Unpacks archives into a target folder, creating the folder first and logging each archive once
 * it is done. GetUnzipFolder gives a folder named Unzip beside the running installer. Unzip_7z
 * extracts a .7z in full through SharpCompress, keeping entry paths and overwriting existing
 * files. Unzip_zip walks a .zip entry by entry.
 */
using System.IO;
using System.IO.Compression;
using LANRITOR.Common;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace LANRITOR.Setup
{
    /// <summary>
    /// unpacks the installer packages: .7z (the OM/DM packages and hotfixes) and .zip (tools, UltraVNC)
    /// </summary>
    public static class Unzip
    {
        /// <summary>
        /// the folder the installer unpacks its secondary package into, beside the installer
        /// </summary>
        public static string GetUnzipFolder()
        {
            string folder = Path.Combine(Utils.GetCurrentDir(), "Unzip");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void Unzip_7z(string archiveFile, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);
            using (SevenZipArchive archive = SevenZipArchive.Open(archiveFile))
            using (IReader reader = archive.ExtractAllEntries())
            {
                reader.WriteAllToDirectory(targetFolder, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
            }
            SetupLog.Info(string.Format("Unzipped {0} to {1}", archiveFile, targetFolder));
        }

        public static void Unzip_zip(string archiveFile, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);
            // The trailing separator keeps a sibling such as "Unzip2" from passing the prefix test
            // against "Unzip".
            string fullTargetFolder = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (ZipArchive archive = ZipFile.OpenRead(archiveFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.GetFullPath(Path.Combine(targetFolder, entry.FullName));
                    // An entry whose full path resolves outside the target folder, e.g.
                    // "..\x.dll", is skipped.
                    if (!path.StartsWith(fullTargetFolder, System.StringComparison.Ordinal))
                    {
                        continue;
                    }
                    // An empty Name means the entry is a folder, stored with a path ending in '/'.
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    // A file's parent folders need not be stored as entries of their own.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
            SetupLog.Info(string.Format("Unzipped {0} to {1}", archiveFile, targetFolder));
        }
    }
}
