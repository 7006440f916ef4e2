// Written for a gap: the resolvers of the instance's properties (Editor/*Resolver.cs) and the instance validator read
// element attributes through PropertiesNames constants, which no file declares. Each constant is the attribute name
// the element classes load and save (LoadFrom/SaveTo) for that property.
namespace GarmeLin.GarroTix
{
	internal static class PropertiesNames
	{
		public const string NAME = "name";
		public const string TITLE = "title";
		public const string DESCRIPTION = "description";
		public const string BASED_ON = "basedOn";
		public const string FILTER_TYPE = "filterType";
		public const string COLLAPSIBLE = "collapsible";
		public const string COMPONENTS_UI_GENERATION = "componentsUIGeneration";
		public const string COMPONENT_DISTRIBUTION = "componentDistribution";
		public const string CONDITION_ATTRIBUTES = "conditionAttributes";
		public const string DATE_RANGE_TYPE = "dateRangeType";
		public const string DATE_RANGE_MANUAL_INPUT_TYPE = "dateRangeManualInputType";
		public const string INCLUDE_MANUAL_OPTION = "includeManualOption";
		public const string EDIT_MODE = "EditMode";
		public const string TAB_CODE_INCLUDED_IN_URL = "tabCodeIncludedInURL";
		public const string USE_DATEPICKER = "datePicker";
	}
}
