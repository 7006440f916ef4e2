/*
 * Holds internal lowercase tag-name strings, visible only inside this assembly.
 */
namespace LanviRa.Utils
{
	internal static class GxTags
	{
		public const string Grid = "grid";
		public const string Collection = "collection";
	}
}
