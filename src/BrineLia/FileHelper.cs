using System;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace BrineLia
{
    public static class FileHelper
    {
        /// <summary>
        /// Reads a gzip-compressed UTF-8 text; false when the file is missing or can't be read.
        /// </summary>
        public static bool ReadTextCompress(string path, out string text)
        {
            text = null;
            if (!File.Exists(path)) return false;
            try
            {
                using (var file = File.OpenRead(path))
                using (var gzip = new GZipStream(file, CompressionMode.Decompress))
                using (var reader = new StreamReader(gzip, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the text as gzip-compressed UTF-8, creating the folders it needs.
        /// </summary>
        public static bool WriteTextCompress(string path, string text)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                using (var file = File.Create(path))
                using (var gzip = new GZipStream(file, CompressionMode.Compress))
                using (var writer = new StreamWriter(gzip, new UTF8Encoding(false)))
                {
                    writer.Write(text);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the current user the chosen rights (read, write, execute) on a file.
        /// </summary>
        public static void GrantAccess(string path, bool read, bool write, bool execute)
        {
            var rights = (read ? FileSystemRights.Read : 0) | (write ? FileSystemRights.Write : 0) | (execute ? FileSystemRights.ExecuteFile : 0);
            var security = File.GetAccessControl(path);
            security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, rights, AccessControlType.Allow));
            File.SetAccessControl(path, security);
        }
    }
}
