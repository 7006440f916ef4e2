/*
 * Holds shared string constants: a filter-variable suffix, a default marker, domain and
 * activity-type names, a configuration command GUID and name, master-detail control and subroutine
 * names, grid property keys with their value sets, and pattern node names. Nothing here computes;
 * callers receive these exact strings.
 */
namespace Jalnora.SELDAZO.Common
{
	public static class CommonConstants
	{
		/// <summary>
		/// Suffix text; appending it to "Customer" gives "Customer_Filter".
		/// </summary>
		public const string FilterVariableNameSuffix = "_Filter";
		/// <summary>
		/// Same text as Enumeration.FormatValue.Default, but a separate constant, so editing one
		/// leaves the other unchanged.
		/// </summary>
		public const string Default = "<default>";

		public const string DomainSymbols = "SELDAZOSymbols";
		public const string DomainMode = "SELDAZOTrnMode";
		public const string DomainStandardActivityType = "SELDAZOStandardActivityType";
		/// <summary>
		/// Each activity constant is DomainStandardActivityType's text, a dot and a member name,
		/// written as a literal, so renaming the domain means editing all seven by hand.
		/// </summary>
		public const string ActivityDelete = "SELDAZOStandardActivityType.Delete";
		public const string ActivityInsert = "SELDAZOStandardActivityType.Insert";
		public const string ActivityUpdate = "SELDAZOStandardActivityType.Update";
		public const string ActivityDisplay = "SELDAZOStandardActivityType.Display";
		public const string ActivityList = "SELDAZOStandardActivityType.List";
		public const string ActivityMaintenance = "SELDAZOStandardActivityType.Maintenance";
		public const string ActivityNoneStandard = "SELDAZOStandardActivityType.None";
		/// <summary>
		/// Held as a string, not a Guid, so comparing it with Guid values needs a parse first.
		/// </summary>
		public const string DesignSystemConfigurationCmdGuid = "EAC2F8AA-8590-11E2-9EA1-176D6188709B";
		public const string DesignSystemConfigurationCmdName = "ChangeInteraction";

		public const string TransactionDataAreaAuxClassU7ConversionName = "Table_TransactionDataAreaContainer";

		//MasterDetail
		public const string MasterDetailComponentTitle = "TwoPaneTitle";
		/// <summary>
		/// The master-detail values use "TwoPane" text, and several extend MasterDetailLayout's
		/// bare "TwoPane"; the subroutine names do not.
		/// </summary>
		public const string MasterDetailComponentName = "TwoPaneComponent";
		public const string MasterDetailNoItemSelectedContainer = "TwoPaneNoItemSelectedContainer";
		public const string MasterDetailActionsContainer = "TwoPaneActionsContainer";
		public const string MasterDetailMoreInformation = "TwoPaneMoreInformation";
		public const string MasterDetailSaveSelectedRecordSubroutine = "SaveSelectedRecord";
		public const string MasterDetailShowEmptyStateSubroutine = "DetailShowEmptyState";
		public const string MasterDetailSetPrimaryKey = "SetPKForDetail";
		public const string MasterDetailSelectRecordSubroutine = "SelectRecord";
		public const string MasterDetailLayout = "TwoPane";
		public const string UserDefinedVariablesPrefix = "UD";

		#region panel booster
		/// <summary>
		/// Property keys in camelCase; PagingModeValue and ScrollBarValue below hold the values
		/// defined for the first two.
		/// </summary>
		public const string PagingModeProperty = "pagingMode";
		public const string ScrollBarProperty = "scrollBar";
		public const string GenerateGridSettingsProperty = "generateGridSettings";
		public static class PagingModeValue
		{
			public const string OnePageAtATime = "OnePageAtATime";
			public const string InfiniteScrolling = "InfiniteScrolling";
		}
		public static class ScrollBarValue
		{
			public const string Form = "Form";
			public const string Grid = "Grid";
		}
		#endregion
		public static class VariableNames
		{
			/// <summary>
			/// Suffix text; "Item" plus it gives "Item_Collection".
			/// </summary>
			public const string CollectionSuffix = "_Collection";
		}

		/// <summary>
		/// The parentheses around the last three values are plain grouping and leave the strings
		/// unchanged.
		/// </summary>
		public const string PatternGridContainerNode = "Attributes";
		public const string PatternAdvancedFiltersContainerNode = "AdvancedFilters";
		public const string PatternFiltersParentNode = ("Filter");
		public const string PatternFixedDataNode = ("FixedData");
		public const string PatternTrnFormActionNode = ("TrnFormAction");
	}
}
