namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// How the filter summary is shown: as plain text or as tags.
	/// </summary>
	public enum FilterSummaryRender_Enum
	{
		Text,
		Tags,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Text_Pills,
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		Description,
		Tag,
		// Added for part 009 (GarmeLin.GarroTix), whose summary generator resolver uses this value.
		DefinedCustom,
		// Added for part 011 (GarmeLin.RaltaVio), whose code uses these values.
		None
	}
}
