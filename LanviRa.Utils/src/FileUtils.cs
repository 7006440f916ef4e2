/*
 * Static file-system helpers: temporary names and directories, conversion between paths and file
 * URLs, path shortening through a Windows shell API, copying and deletion. GetTemporaryDirectory
 * creates its directory at once, while GetTemporaryFile only builds a name.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using HttpUtility = System.Web.HttpUtility;

namespace LanviRa.Utils {
    public static class FileUtils {
        /// <summary>
        /// Windows shell call that writes a shortened form of szPath into pszOut; cchMax counts the
        /// terminating null character.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        static extern bool PathCompactPathEx(
            [Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);
        public static void Delete(string fileName) {
            File.Delete(fileName);
        }

        /// <summary>
        /// The prefix is joined directly to a random name, and the directory exists on return.
        /// </summary>
        public static string GetTemporaryDirectory(string prefix = "") {
            string tempDirectory = Path.Combine(Path.GetTempPath(), prefix + Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }

        /// <summary>
        /// Only a name is produced and no file is created; the temp path already ends with a
        /// separator, so the prefix follows it directly.
        /// </summary>
        public static string GetTemporaryFile(string prefix = "") {
            return Path.GetTempPath() + prefix + Path.GetRandomFileName();
        }

        /// <summary>
        /// An IOException, for example a file already existing with that name, is ignored, while
        /// other errors such as denied access still propagate.
        /// </summary>
        public static void CreateDirectory(string directory) {
            try {
                Directory.CreateDirectory(directory);
            }
            catch (IOException) {
            }
        }

        /// <summary>
        /// Returns the PATH directory that contains the file, not the file's full path, or null
        /// when no entry has it.
        /// </summary>
        public static string FindInPath(string fileName) {
            return Environment.GetEnvironmentVariable("PATH").Split(';').FirstOrDefault(p => File.Exists(Path.Combine(p, fileName)));
        }

        public static string UrlToFile(string srcFileName) {
            if (srcFileName.StartsWith("file:///")) {
                srcFileName = srcFileName.Substring(8);
            }
            else if (srcFileName.StartsWith("file://")) {
                srcFileName = srcFileName.Substring(7);
            }

            // Change / to \.
            srcFileName = srcFileName.Replace("/", @"\");

            // Decode every hexadecimal character (%xx).
            srcFileName = Uri.UnescapeDataString(srcFileName);

            return srcFileName;
        }

        public static string FileToUrl(string fileName) {
            var builder = new StringBuilder("file://");
            foreach (var item in fileName.Split('\\')) {
                builder.Append('/');
                if (item.Length > 1 && item[1] == ':') {
                    builder.Append(item);
                }
                else {
                    builder.Append(HttpUtility.UrlPathEncode(item));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Because cchMax includes the null terminator, the result holds at most length - 1
        /// characters.
        /// </summary>
        public static string PathShortener(string path, int length) {
            var sb = new StringBuilder(length + 1);
            PathCompactPathEx(sb, path, length, 0);
            return sb.ToString();
        }

        /// <summary>
        /// The target is created or truncated before the whole source is copied into it.
        /// </summary>
        public static void Copy(string from, string to) {
            using (var fileStream = new FileStream(from, FileMode.Open, FileAccess.Read)) {
                using (var outputFile = File.Create(to)) {
                    fileStream.CopyTo(outputFile);
                    outputFile.Close();
                }
                fileStream.Close();
            }
        }

        public static bool GetFileFlag(string fileName) {
            return HiddenFeatureFlag.GetFileFlag(fileName);
        }
    }
}
