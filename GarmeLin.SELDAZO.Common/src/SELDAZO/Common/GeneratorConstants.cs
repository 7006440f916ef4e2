// Its caller is CommonElements/CommonActions.cs
// (action layout, row selection, paging and confirmation values; each value is the setting value or control name it stands for).
namespace GarmeLin.SELDAZO.Common
{
	public static class GeneratorConstants
	{
		public const string True = "True";
		public const string False = "False";
		public const string None = "None";
		public const string Never = "Never";
		public const string InGrid = "InGrid";
		public const string TwoPane = "TwoPane";
		public const string PopUp = "PopUp";
		public const string Single = "Single";
		public const string Multiple = "Multiple";
		public const string OnlyVisibleRows = "OnlyVisibleRows";
		public const string OnePageAtATime = "OnePageAtATime";
		public const string ConfirmYes = "ConfirmYes";
		public const string ConfirmNo = "ConfirmNo";
		public const string Section_CondConf_Dialog = "Section_CondConf_Dialog";
		public const string Section_CondConf_DialogInner = "Section_CondConf_DialogInner";
		public const string Section_CondConf_Buttons = "Section_CondConf_Buttons";
	}
}
