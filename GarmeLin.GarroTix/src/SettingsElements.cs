using System;
namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Auxiliary class containing the different constants with the names of the structures of 
	/// settings.
	/// </summary>
	public static class SettingsElements
	{
		// Estos nombres deben coincidir respectivamente con el nombre en KBAttributesStructure para
		// top level structure, y el nombre de la propiedad en el objeto CSharp respectivo
		/// <summary> Constant representing the name of the configuration structure . </summary>
		public const string Config = "Config";
		/// <summary> Constant representing the name of the template structure . </summary>
		public const string Template = "Template";
		/// <summary> Constant representing the name of the objects structure . </summary>
		public const string Objects = "Objects";
		/// <summary> Constant representing the name of the theme structure . </summary>
		public const string Theme = "Theme";
		/// <summary> Constant representing the name of the general theme structure . </summary>
		public const string GeneralTheme = "GeneralTheme";
		/// <summary> Constant representing the name of the entity manager theme structure . </summary>
		public const string EntityManagerTheme = "EntityManagerTheme";
		/// <summary> Constant representing the name of the work with theme structure . </summary>
		public const string WorkWithTheme = "WorkWithTheme";
		/// <summary> Constant representing the name of the sub work with theme structure . </summary>
		public const string SubWorkWithTheme = "SubWorkWithTheme";
		/// <summary> Constant representing the name of the transaction theme structure . </summary>
		public const string TransactionTheme = "TransactionTheme";
		/// <summary> Constant representing the name of the labels structure . </summary>
		public const string Labels = "Labels";
		/// <summary> Constant representing the name of the grid structure . </summary>
		public const string Grid = "Grid";
		/// <summary> Constant representing the name of the work with grid structure . </summary>
		public const string WWGrid = "WWGrid";
		/// <summary> Constant representing the name of the sub work with grid structure . </summary>
		public const string SubWWGrid = "SubWWGrid";
		/// <summary> Constant representing the name of the standard actions structure . </summary>
		public const string StandardActions = "StandardActions";
		/// <summary> Constant representing the name of the action structure . </summary>
		public const string Action = "Action";
		/// <summary> Constant representing the name of the action width structure . </summary>
		public const string ActionWidth = "ActionWidth";
		/// <summary> Constant representing the name of the action display structure . </summary>
		public const string ActionDisplay = "ActionDisplay";
		/// <summary> Constant representing the name of the tabular update action structure . </summary>
		public const string TabularUpdateAction = "TabularUpdateAction";
		/// <summary> Constant representing the name of the tabular delete action structure . </summary>
		public const string TabularDeleteAction = "TabularDeleteAction";
		/// <summary> Constant representing the name of the delete action structure . </summary>
		public const string DeleteAction = "DeleteAction";
		/// <summary> Constant representing the name of the twopane delete action structure . </summary>
		public const string TwoPaneDeleteAction = "TwoPaneDeleteAction";
		/// <summary> Constant representing the name of the twopane update action structure . </summary>
		public const string TwoPaneUpdateAction = "TwoPaneUpdateAction";
		/// <summary> Constant representing the name of export action structure . </summary>
		public const string ExportAction = "ExportAction";
		/// <summary> Constant representing the name of export to csv action structure . </summary>
		public const string ExportToCsvAction = "ExportToCsvAction";
		/// <summary> Constant representing the name of import from csv action structure . </summary>
		public const string ImportFromCsvAction = "ImportFromCsvAction";
		/// <summary> Constant representing the name of report action structure . </summary>
		public const string ReportAction = "ReportAction";
		/// <summary> Constant representing the name of the context structure . </summary>
		public const string Context = "Context";
		/// <summary> Constant representing the name of the context variable structure . </summary>
		public const string ContextVariable = "ContextVariable";
		/// <summary> Constant representing the name of the transaction structure . </summary>
		public const string Transaction = "Transaction";
		/// <summary>
		/// Constant representing the name of the automatic use of rule templated structure .
		/// </summary>
		public const string AutomaticRuleTemplate = "AutomaticRuleTemplate";
		/// <summary> Constant representing the name of the layout structure . </summary>
		public const string Layout = "Layout";
		/// <summary> Constant representing the name of the work with rules layout structure . 
		/// </summary>
		public const string WorkWithRulesLayout = "WorkWithRulesLayout";
		/// <summary> Constant representing the name of the work with two pane rules layout structure .
		/// </summary>
		public const string WorkWithTwoPaneRulesLayout = "WorkWithTwoPaneRulesLayout";
		/// <summary> Constant representing the name of the sub work with two pane rules layout 
		/// structure . </summary>
		public const string SubWorkWithTwoPaneRulesLayout = "SubWorkWithTwoPaneRulesLayout";
		/// <summary> Constant representing the name of the sub work with rules layout structure . 
		/// </summary>
		public const string SubWorkWithRulesLayout = "SubWorkWithRulesLayout";
		/// <summary> Constant representing the name of the general rules layout structure . </summary>
		public const string GeneralRulesLayout = "GeneralRulesLayout";
		/// <summary> Constant representing the name of the entity manager rules layout structure . 
		/// </summary>
		public const string EntityManagerRulesLayout = "EntityManagerRulesLayout";
		/// <summary> Constant representing the name of the layout rule structure . </summary>
		public const string LayoutRule = "LayoutRule";
		/// <summary> Constant representing the name of the transformations structure . </summary>
		public const string Transformations = "Transformations";
		/// <summary> Constant representing the name of the web form structure . </summary>
		public const string WebFormTransformation = "WebFormTransformation";
		/// <summary> Constant representing the name of the variables structure . </summary>
		public const string VariablesTransformation = "VariablesTransformation";
		/// <summary> Constant representing the name of the code structure . </summary>
		public const string CodeTransformation = "CodeTransformation";
		/// <summary> Constant representing the name of the condition operator structure . </summary>
		public const string ConditionOp = "ConditionOp";
		/// <summary> Constant representing the name of the pattern condition structure . </summary>
		public const string PatternCondition = "PatternCondition";
	}
}
