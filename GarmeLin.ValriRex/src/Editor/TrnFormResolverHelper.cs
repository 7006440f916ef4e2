// The resolvers, the editor helper and the version adapter ask it whether an element lies in
// a grid level. An element is inside a grid when one of its ancestors is a LevelGrid, as
// AttributeElement.IsInGrid tells for a loaded attribute.
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public static class TrnFormResolverHelper
	{
		public static bool IsInsideGrid(PatternInstanceElementAttributes attributes)
		{
			for (PatternInstanceElement parent = attributes.Element.Parent; parent != null; parent = parent.Parent)
			{
				if (parent.Type == "LevelGrid")
					return true;
			}
			return false;
		}
	}
}
