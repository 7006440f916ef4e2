namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// How the filter summary is shown: as plain text or as tags.
	/// </summary>
	public enum FilterSummaryRender_Enum
	{
		Text,
		Tags,
		Text_Pills,
		Description,
		Tag,
		// DefinedCustom: used by the summary generator resolver of part 009 (GarmeLin.GarroTix).
		DefinedCustom,
		None
	}
}
