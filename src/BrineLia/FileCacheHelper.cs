/*
 * Reads and writes text files under a cache folder in the temp directory named for the product,
 * with named settings kept in a Settings subfolder. Each path is joined onto that base and passed
 * to FileHelper's compress read or write. A blank name or path returns false at once.
 */
using System.IO;
using ProductPathInfo;

namespace BrineLia
{
    public static class FileCacheHelper
    {
        /// <summary>
        /// Set once per process. For example, Settings_Read("ui") reads
        /// &lt;temp&gt;/&lt;product&gt;/cache/Settings/ui.gzip.
        /// </summary>
        private static readonly string _baseProductPath = Path.Combine(
            Path.GetTempPath(),
            ProductPathInfo.ProductPathInfo.ProductName,
            "cache");

        public static bool Settings_Read(string name, out string text)
        {
            // Setting null first leaves the out value assigned when a blank name returns false.
            text = null;
            if (string.IsNullOrWhiteSpace(name)) return false;

            return Read(Path.Combine("Settings", name + ".gzip"), out text);
        }

        public static bool Settings_Write(string name, string text)
        {
            if (string.IsNullOrWhiteSpace(name)) return false;

            return Write(Path.Combine("Settings", name + ".gzip"), text);
        }

        public static bool Read(string relativeFilePath, out string text)
        {
            text = null;
            if (string.IsNullOrWhiteSpace(relativeFilePath)) return false;


            return FileHelper.ReadTextCompress(Path.Combine(_baseProductPath, relativeFilePath), out text);
        }

        public static bool Write(string relativeFilePath, string text)
        {
            if (string.IsNullOrWhiteSpace(relativeFilePath)) return false;

            return FileHelper.WriteTextCompress(Path.Combine(_baseProductPath, relativeFilePath), text);
        }
    }
}
