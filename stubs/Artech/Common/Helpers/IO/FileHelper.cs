// Stand-in for the host IDE SDK: file name helpers.
using System.IO;
using System.Linq;

namespace Artech.Common.Helpers.IO
{
    public static class FileHelper
    {
        public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        /// <summary>The name without the characters a file name cannot hold.</summary>
        public static string RemoveInvalidChars(string name) => new string((name ?? string.Empty).Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());

        /// <summary>The folder the file is in.</summary>
        public static string GetFolderName(string path) => Path.GetDirectoryName(path);
    }
}
