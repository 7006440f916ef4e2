namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Auxiliary class containing the different constants with the names of the children of each
	/// <code>Settings</code> instance. Serves for being able to get specific children.
	/// </summary>
	public static class SettingsChildren
	{
		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// ConditionOp
		/// </summary>
		public static class ConditionOp
		{
			/// <summary>
			/// Constant that identifies the <code>ConditionOp</code> object within the setting.
			/// </summary>
			public const string _ConditionOp = SettingsElements.ConditionOp;
			/// <summary>
			/// Constant that identifies the <code>PatternCondition</code> object within the setting.
			/// </summary>
			public const string PatternCondition = SettingsElements.PatternCondition;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure Config
		/// </summary>
		public static class Config
		{
			/// <summary> Constant that identifies the <code>Template</code> object within the setting. </summary>
			public const string Template = SettingsElements.Template;
			/// <summary> Constant that identifies the <code>Transaction</code> object within the setting. </summary>
			public const string Transaction = SettingsElements.Transaction;
			/// <summary> Constant that identifies the <code>Objects</code> object within the setting. </summary>
			public const string Objects = SettingsElements.Objects;
			/// <summary> Constant that identifies the <code>Theme</code> object within the setting. </summary>
			public const string Theme = SettingsElements.Theme;
			/// <summary> Constant that identifies the <code>Labels</code> object within the setting. </summary>
			public const string Labels = SettingsElements.Labels;
			/// <summary> Constant that identifies the <code>Grid</code> object within the setting. </summary>
			public const string Grid = SettingsElements.Grid;
			/// <summary> Constant that identifies the <code>StandardActions</code> object within the setting. </summary>
			public const string StandardActions = SettingsElements.StandardActions;
			/// <summary> Constant that identifies the <code>Context</code> object within the setting. </summary>
			public const string Context = SettingsElements.Context;
			/// <summary> Constant that identifies the <code>Layout</code> object within the setting. </summary>
			public const string Layout = SettingsElements.Layout;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure Context
		/// </summary>
		public static class Context
		{
			/// <summary> 
			/// Constant that identifies the <code>ContextVariable</code> object within the setting.
			/// </summary>
			public const string ContextVariable = SettingsElements.ContextVariable;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// EntityManagerRulesLayout
		/// </summary>
		public static class EntityManagerRulesLayout
		{
			/// <summary> 
			/// Constant that identifies the <code>LayoutRule</code> object within the setting.
			/// </summary>
			public const string LayoutRule = SettingsElements.LayoutRule;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// GeneralRulesLayout
		/// </summary>
		public static class GeneralRulesLayout
		{
			/// <summary> 
			/// Constant that identifies the <code>LayoutRule</code> object within the setting.
			/// </summary>
			public const string LayoutRule = SettingsElements.LayoutRule;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure Grid
		/// </summary>
		public static class Grid
		{
			/// <summary> Constant that identifies the <code>WorkWithGrid</code> object within the setting. </summary>
			public const string WorkWithGrid = "WorkWithGrid";
			/// <summary> 
			/// Constant that identifies the <code>SubWorkWithGrid</code> object within the setting.
			/// </summary>
			public const string SubWorkWithGrid = "SubWorkWithGrid";
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure Layout
		/// </summary>
		public static class Layout
		{
			/// <summary> 
			/// Constant that identifies the <code>WorkWithRulesLayout</code> object within the setting.
			/// </summary>
			public const string WorkWithRulesLayout = SettingsElements.WorkWithRulesLayout;
			/// <summary> 
			/// Constant that identifies the <code>SubWorkWithRulesLayout</code> object within the setting.
			/// </summary>
			public const string SubWorkWithRulesLayout = SettingsElements.SubWorkWithRulesLayout;
			/// <summary> 
			/// Constant that identifies the <code>GeneralRulesLayout</code> object within the setting.
			/// </summary>
			public const string GeneralRulesLayout = SettingsElements.GeneralRulesLayout;
			/// <summary> 
			/// Constant that identifies the <code>EntityManagerRulesLayout</code> object within the setting.
			/// </summary>
			public const string EntityManagerRulesLayout = SettingsElements.EntityManagerRulesLayout;
			/// <summary> 
			/// Constant that identifies the <code>WorkWithTwoPaneRulesLayout</code> object within the setting.
			/// </summary>
			public const string WorkWithTwoPaneRulesLayout = SettingsElements.WorkWithTwoPaneRulesLayout;
			/// <summary> 
			/// Constant that identifies the <code>SubWorkWithTwoPaneRulesLayout</code> object within the setting.
			/// </summary>
			public const string SubWorkWithTwoPaneRulesLayout = SettingsElements.SubWorkWithTwoPaneRulesLayout;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure LayoutRule
		/// </summary>
		public static class LayoutRule
		{
			/// <summary> 
			/// Constant that identifies the <code>ConditionOp</code> object within the setting.
			/// </summary>
			public const string ConditionOp = SettingsElements.ConditionOp;
			/// <summary> 
			/// Constant that identifies the <code>PatternCondition</code> object within the setting.
			/// </summary>
			public const string PatternCondition = SettingsElements.PatternCondition;
			/// <summary> 
			/// Constant that identifies the <code>Transformations</code> object within the setting.
			/// </summary>
			public const string Transformations = SettingsElements.Transformations;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// StandardActions
		/// </summary>
		public static class StandardActions
		{
			/// <summary> 
			/// Constant that identifies the <code>Insert</code> object within the setting.
			/// </summary>
			public const string Insert = "Insert";
			/// <summary> 
			/// Constant that identifies the <code>Update</code> object within the setting.
			/// </summary>
			public const string Update = "Update";
			/// <summary> 
			/// Constant that identifies the <code>Delete</code> object within the setting.
			/// </summary>
			public const string Delete = "Delete";
			/// <summary>
			/// Constant that identifies the <code>Display</code> object within the setting.
			/// </summary>
			public const string Display = "Display";
			/// <summary> 
			/// Constant that identifies the <code>TabularUpdate</code> object within the setting.
			/// </summary>
			public const string TabularUpdate = "TabularUpdate";
			/// <summary> 
			/// Constant that identifies the <code>TabularDelete</code> object within the setting.
			/// </summary>
			public const string TabularDelete = "TabularDelete";
			/// <summary> 
			/// Constant that identifies the <code>Refresh</code> object within the setting.
			/// </summary>
			public const string Refresh = "Refresh";
			/// <summary> 
			/// Constant that identifies the <code>Export</code> object within the setting.
			/// </summary>
			public const string Export = "Export";
			/// <summary> 
			/// Constant that identifies the <code>ExportToCsv</code> object within the setting.
			/// </summary>
			public const string ExportToCsv = "ExportToCsv";
			/// <summary> 
			/// Constant that identifies the <code>ImportFromCsv</code> object within the setting.
			/// </summary>
			public const string ImportFromCsv = "ImportFromCsv";
			/// <summary> 
			/// Constant that identifies the <code>Report</code> object within the setting.
			/// </summary>
			public const string Report = "Report";
			/// <summary> 
			/// Constant that identifies the <code>TwoPaneUpdate</code> object within the setting.
			/// </summary>
			public const string TwoPaneUpdate = "TwoPaneUpdate";
			/// <summary> 
			/// Constant that identifies the <code>TwoPaneDelete</code> object within the setting.
			/// </summary>
			public const string TwoPaneDelete = "TwoPaneDelete";
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// SubWorkWithRulesLayout
		/// </summary>
		public static class SubWorkWithRulesLayout
		{
			/// <summary>
			/// Constant that identifies the <code>LayoutRule</code> object within the setting.
			/// </summary>
			public const string LayoutRule = SettingsElements.LayoutRule;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// SubWorkWithTwoPaneRulesLayout
		/// </summary>
		public static class SubWorkWithTwoPaneRulesLayout
		{
			/// <summary> 
			/// Constant that identifies the <code>LayoutRule</code> object within the setting.
			/// </summary>
			public const string LayoutRule = SettingsElements.LayoutRule;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure Theme
		/// </summary>
		public static class Theme
		{
			/// <summary> 
			/// Constant that identifies the <code>General</code> object within the setting.
			/// </summary>
			public const string General = "General";
			/// <summary> 
			/// Constant that identifies the <code>EntityManager</code> object within the setting.
			/// </summary>
			public const string EntityManager = "EntityManager";
			/// <summary> 
			/// Constant that identifies the <code>WorkWith</code> object within the setting.
			/// </summary>
			public const string WorkWith = "WorkWith";
			/// <summary> 
			/// Constant that identifies the <code>SubWorkWith</code> object within the setting.
			/// </summary>
			public const string SubWorkWith = "SubWorkWith";
			/// <summary> 
			/// Constant that identifies the <code>Transaction</code> object within the setting.
			/// </summary>
			public const string Transaction = "Transaction";
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure Transaction
		/// </summary>
		public static class Transaction
		{
			/// <summary> 
			/// Constant that identifies the <code>AutomaticRuleTemplate</code> object within the 
			/// setting.
			/// </summary>
			public const string AutomaticRuleTemplate = SettingsElements.AutomaticRuleTemplate;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// Transformations
		/// </summary>
		public static class Transformations
		{
			/// <summary> Constant that identifies the <code>CodeTransformation</code> object within 
			/// the setting. </summary>
			public const string CodeTransformation = SettingsElements.CodeTransformation;
			/// <summary> Constant that identifies the <code>WebFormTransformation</code> object within
			///  the setting. </summary>
			public const string WebFormTransformation = SettingsElements.WebFormTransformation;
			/// <summary> Constant that identifies the <code>VariablesTransformation</code> object within the
			/// setting. </summary>
			public const string VariablesTransformation = SettingsElements.VariablesTransformation;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// WorkWithRulesLayout
		/// </summary>
		public static class WorkWithRulesLayout
		{
			/// <summary> 
			/// Constant that identifies the <code>LayoutRule</code> object within the setting.
			/// </summary>
			public const string LayoutRule = SettingsElements.LayoutRule;
		}

		/// <summary>
		/// Auxiliary class containing the different constants with the names of structure 
		/// WorkWithTwoPaneRulesLayout
		/// </summary>
		public static class WorkWithTwoPaneRulesLayout
		{
			/// <summary> 
			/// Constant that identifies the <code>LayoutRule</code> object within the setting.
			/// </summary>
			public const string LayoutRule = SettingsElements.LayoutRule;
		}
	}
}
