// Its callers (part 008's CommonAttributes, part 006) name the grid properties set for the paging mode; likewise
// PropertyValues.
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Grid
{
	/// <summary>
	/// Names of the grid control properties written for the paging mode and scroll bar.
	/// </summary>
	public static class PropertyNames
	{
		public const string InfiniteScrolling = "InfiniteScrolling";
		public const string MaxRows = "MaxRows";
		public const string ScrollBar = "ScrollBar";
	}

	/// <summary>
	/// Names used as values by the grid generation, e.g. the variable holding the grid's class
	/// collection at runtime (part 008 and 006 name it "ClassCollection").
	/// </summary>
	public static class PropertyValues
	{
		public const string ClassCollection = "ClassCollection";
	}
}
