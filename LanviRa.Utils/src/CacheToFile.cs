/*
 * Keeps per-object text or stream data in files under a folder in the knowledge base location. A
 * file counts as current only while its last write time is not older than the object's timestamp.
 * Paths are built from an optional subfolder, a file name and an extension, and each folder is
 * created on first use. Folders already checked are remembered per model in a
 * CacheInModelProperty-based set, so later calls skip the disk check until that model opens or
 * closes. Instances add a fixed extension and name each file after the object's qualified name.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
	public class CacheToFile
	{
		readonly string FileExtension;
		/// <summary>
		/// Shared by all instances; its set lives in the model property named by its CacheKey.
		/// </summary>
		private static readonly CheckedDirectoriesCache CheckedDirectories = new CheckedDirectoriesCache();


		private class CheckedDirectoriesCache : CacheInModelProperty<HashSet<string>>
		{
			public override string CacheKey
			{
				get
				{
					return "LanviRaCacheToFileCache";
				}
			}

			public override HashSet<string> Create(KBModel model)
			{
				return new HashSet<string>();
			}
		}

		public CacheToFile(string fileExtension)
		{
			FileExtension = fileExtension;
		}

		private static void CheckDirectory(KBModel model, string path)
		{
			// The set is added to in place, and SetValue stores it back so the property keeps
			// pointing at it.
			var alreadyChecked = CheckedDirectories.GetValue(model);
			if (!alreadyChecked.Contains(path))
			{
				if (!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
				}
				alreadyChecked.Add(path);
				CheckedDirectories.SetValue(model, alreadyChecked);
			}
		}

		private static string Directory(KBModel model)
		{
			// The folder is tied to the design model id, padded to three digits, for example id 7
			// gives "LanviRa-007".
			string dir = Path.Combine(Path.Combine(model.KB.Location, $"LanviRa-{model.KB.DesignModel.Id:D3}"));
			CheckDirectory(model, dir);
			return dir;
		}

		private static string Directory(KBModel model, string name)
		{

			// A null, empty or whitespace name resolves to the root folder.
			if (string.IsNullOrWhiteSpace(name)) return Directory(model);
			string dir = Path.Combine(Path.Combine(Directory(model), name));
			CheckDirectory(model, dir);
			return dir;
		}

		private static string WildcardFileName(string fileName, string extension)
		{
			return fileName + "*." + extension;
		}

		private static string ObjectFileName(KBObject kbObject)
		{
			return kbObject.QualifiedNameString;
		}

		private static string FilePath(KBObject kbObject, string subDirectory, string fileName, string extension)
		{
			return Path.Combine(Directory(kbObject.Model, subDirectory), fileName + "." + extension);
		}

		private static void SplitFileName(string fileName, out string name, out string extension)
		{
			// For "logo.png" this gives "logo" and "png"; a name without an extension gives an
			// empty extension.
			name = Path.GetFileNameWithoutExtension(fileName);
			extension = Path.GetExtension(fileName);
			if (extension != null && extension.StartsWith(".")) extension = extension.Substring(1);
		}
		public static string StyleImageNameFromFileName(KBModel model, string filePath)
		{
			var path = Directory(model);
			string rel;
			// A path under the root folder loses the root and the separator after it; any other
			// path is used whole.
			if (filePath.StartsWith(path, StringComparison.InvariantCultureIgnoreCase))
			{
				rel = filePath.Substring(path.Length + 1);
			}
			else
			{
				rel = filePath;
			}
			string imageName, extension;
			int lastSlash = rel.LastIndexOf('\\');
			int lastDot = rel.LastIndexOf('.');
			// Only a backslash counts as a separator, and a dot before the last backslash is not
			// an extension. For "Carmine\logo.png", lastSlash is 7 and lastDot is 12, giving
			// "Carmine_logo" plus ".png".
			if (lastDot > lastSlash)
			{
				extension = rel.Substring(lastDot);
				if (lastSlash >= 0)
					imageName = StyleImageName(rel.Substring(0, lastSlash), rel.Substring(lastSlash + 1, lastDot - lastSlash - 1));
				else
					imageName = rel.Substring(0, lastDot);
			}
			else
			{
				extension = string.Empty;
				if (lastSlash >= 0)
					imageName = StyleImageName(rel.Substring(0, lastSlash), rel.Substring(lastSlash + 1, rel.Length - lastSlash - 1));
				else
					imageName = rel.Substring(0, rel.Length);
			}
			return imageName + extension;
		}

		public static string StyleImageName(string styleName, string imageName)
		{
			return styleName + "_" + imageName;
		}

		public static bool IsUpdated(KBObject kbObject, string filePath)
		{
			// A missing file is never current.
			return File.Exists(filePath) && File.GetLastWriteTimeUtc(filePath) >= kbObject.Timestamp;
		}

		public static string FilePath(KBObject kbObject, string subDirectory, string fileName)
		{
			string name, extension;
			SplitFileName(fileName, out name, out extension);
			return FilePath(kbObject, subDirectory, name, extension);
		}

		public static bool IsUpdated(KBObject kbObject, string subDirectory, string fileName)
		{
			string name, extension;
			SplitFileName(fileName, out name, out extension);
			return IsUpdated(kbObject, FilePath(kbObject, subDirectory, name, extension));
		}

		string FilePath(KBObject kbObject)
		{
			return FilePath(kbObject, null, ObjectFileName(kbObject), FileExtension);
		}

		public bool IsUpdated(KBObject kbObject)
		{
			return IsUpdated(kbObject, FilePath(kbObject));
		}

		public bool GetValue(KBObject kbObject, out string value)
		{

			string filePath = FilePath(kbObject);
			// A stale or missing file gives null and false.
			if (IsUpdated(kbObject,filePath))
			{
				value = File.ReadAllText(filePath);
			}
			else
			{
				value = null;
			}
			return value != null;
		}

		public void SetValue(KBObject kbObject, string value)
		{
			File.WriteAllText(FilePath(kbObject), value);
		}

		public static void SetValue(KBObject kbObject, string fileName, Stream value)
		{
			// fileName is used as the full path, and kbObject is not read. File.Create overwrites
			// an existing file, and the copy starts at the stream's current position.
			using (FileStream fileStream = File.Create(fileName))
			{
				value.CopyTo(fileStream);
			}
		}

		public static void SetValue(KBObject kbObject, string subDirectory, string fileName, Stream value)
		{
			string name, extension;
			SplitFileName(fileName, out name, out extension);
			SetValue(kbObject,FilePath(kbObject, subDirectory, name, extension) , value);
		}

		public void Clear(KBObject kbObject)
		{
			FileInfo fi = new FileInfo(FilePath(kbObject));
			try
			{
				// Any failure to delete is ignored, so the file may remain.
				if (fi.Exists) fi.Delete();
			}
			catch { }
		}

	}
}
