/*
 * Declares, under classes named after SettingsElements entries, string constants whose values name
 * other entries. For example, Config lists nine names, and each of those is also a
 * SettingsElements value. StandardActions lists Insert, Refresh and Cancel, which do not appear in
 * SettingsElements. All members are const and hold no state.
 */
namespace GarmeLin.RaltaVio
{
	public static class SettingsChildren
	{
		public static class Config
		{
			public const string Template = "Template";
			public const string Transaction = "Transaction";
			public const string Objects = "Objects";
			public const string Theme = "Theme";
			public const string Labels = "Labels";
			public const string Grid = "Grid";
			public const string StandardActions = "StandardActions";
			public const string Context = "Context";
			public const string Layout = "Layout";
		}
		public static class Theme
		{
			public const string Prompt = "Prompt";
		}
		public static class Grid
		{
			public const string PromptGrid = "PromptGrid";
		}
		public static class StandardActions
		{
			public const string Insert = "Insert";
			public const string Refresh = "Refresh";
			public const string Cancel = "Cancel";
		}
		public static class Context
		{
			public const string ContextVariable = "ContextVariable";
		}
		public static class Layout
		{
			public const string PromptLayout = "PromptLayout";
		}
		/// <summary>
		/// LayoutRule here is the same string as the nested LayoutRule class name below.
		/// </summary>
		public static class PromptRulesLayout
		{
			public const string LayoutRule = "LayoutRule";
		}
		public static class LayoutRule
		{
			public const string ConditionOp = "ConditionOp";
			public const string PatternCondition = "PatternCondition";
			public const string Transformations = "Transformations";
		}
		public static class Transformations
		{
			public const string CodeTransformation = "CodeTransformation";
			public const string WebFormTransformation = "WebFormTransformation";
			public const string VariablesTransformation = "VariablesTransformation";
		}
		public static class ConditionOp
		{
			/// <summary>
			/// C# forbids a member named like its enclosing type, so the field carries a leading
			/// underscore while its value stays "ConditionOp".
			/// </summary>
			public const string _ConditionOp = "ConditionOp";
			public const string PatternCondition = "PatternCondition";
		}
	}
}
