/*
 * Exposes one shared CacheToFile with the "txt" extension, so each object's text lives in the root
 * cache folder, in a file named after its qualified name.
 */
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
	public static class CacheToTxtFile
	{
		private static readonly CacheToFile cache = new CacheToFile("txt");
		public static bool IsUpdated(KBObject kbObject)
		{
			return cache.IsUpdated(kbObject);
		}
		public static bool GetValue(KBObject kbObject, out string value)
		{
			return cache.GetValue(kbObject, out value);
		}

		public static void SetValue(KBObject kbObject, string value)
		{
			cache.SetValue(kbObject, value);
		}

		public static void Clear(KBObject kbObject)
		{
			cache.Clear(kbObject);
		}
	}
}
