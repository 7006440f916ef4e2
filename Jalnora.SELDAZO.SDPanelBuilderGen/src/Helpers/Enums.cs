/*
 * Holds the option sets for panel layout and behavior: tab overflow, image and label placement,
 * description layout, alignment, target OS, selection handling, toolbar priority, invisible mode
 * and selector display. No member sets an explicit number, so each value is its position counted
 * from zero.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Helpers
{
	public enum TabsBehaviorEnum
	{
		PlatformDefault,
		ShowMoreButton,
		Scroll
	}

	public enum ImagePositionEnum
	{
		AboveText,
		BelowText,
		BeforeText,
		AfterText,
		BehindText
	}

	public enum LabelPositionEnum
	{
		PlatformDefault,
		None,
		Left,
		Top,
		Right,
		Bottom
	}

	public enum DescriptionLayoutEnum
	{
		PlatformDefault,
		InviteMessage,
		None,
		Left,
		Top,
		Right,
		Bottom
	}

	public enum HorizontalAlignEnum
	{
		Default,
		Right,
		Left,
		Center
	}

	public enum SDOSEnum
	{
		iOS,
		Android,
		Any
	}

	public enum SelectionTypeEnum
	{
		PlatformDefault,
		AutoDeselect,
		KeepSelectionWhileExecuting,
		KeepUntilNewSelection
	}

	public enum ToolbarActionPriority
	{
		Low,
		Normal,
		High
	}

	public enum InvisibleModeEnum
	{
		KeepSpace,
		CollapseSpace
	}

	public enum ShowSelectorEnum
	{
		Always,
		OnAction,
		/// <summary>
		/// PlatformDefault comes last here, so unlike in the other enums that have it,
		/// default(ShowSelectorEnum) is Always, not PlatformDefault.
		/// </summary>
		PlatformDefault
	}
}
