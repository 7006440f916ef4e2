namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Where a query component is placed relative to the one before it.
	/// </summary>
	public enum ComponentPosition
	{
		NewRow,
		SameRowAsPrevious,
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		None,
		// Added for part 009 (GarmeLin.GarroTix), whose code uses these values.
		NewColumn,
		Bottom,
		Right
	}
}
