// Its callers are CommonElements/CommonAttributes.cs (grid column property keys and the general setting that names the check-box column's class).
namespace GarmeLin.SELDAZO.Common
{
	public static class GridProperties
	{
		/// <summary>Web form property that holds a grid column's class.</summary>
		public const string ColumnClass = "ColumnClass";

		/// <summary>General setting (\General\Grid) that holds the class of the row-selection check-box column.</summary>
		public const string CheckBoxColumnClass = "CheckBoxColumnClass";
	}
}
