// The resolvers of the instance's properties (Editor/*Resolver.cs) and the instance validator read
// element attributes through PropertiesNames constants, and compare element types and attribute values with the
// ElementTypes, FilterTypes, UIGeneration, ResponsiveWebDesignKind (the instance's web form defaults) and
// ComponentsDistribution constants. Each constant
// is the attribute name, element type or value the element classes load and save (LoadFrom/SaveTo, their *Value
// classes).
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

	internal static class ElementTypes
	{
		public const string WorkWith = "WorkWith";
		public const string EntityManager = "EntityManager";
		public const string Components = "Components";
	}

	internal static class FilterTypes
	{
		public const string Standard = FilterAttributeElement.FilterTypeValue.Standard;
		public const string StringSearch = FilterAttributeElement.FilterTypeValue.StringSearch;
		public const string Multiple = FilterAttributeElement.FilterTypeValue.Multiple;
		public const string DateRange = FilterAttributeElement.FilterTypeValue.DateRange;
		public const string NumericRange = FilterAttributeElement.FilterTypeValue.NumericRange;
	}

	internal static class UIGeneration
	{
		public const string DefinedInComponents = EntityManagerElement.ComponentsUIGenerationValue.DefinedInComponents;
	}

	internal static class ResponsiveWebDesignKind
	{
		public const string Compatible = GarroTixInstance.WebFormDefaultsValue.PreviousVersionsCompatible;
		public const string Responsive = GarroTixInstance.WebFormDefaultsValue.ResponsiveWebDesign;
	}

	internal static class ComponentsDistribution
	{
		public const string Tabs = SettingsTemplateElement.ComponentsDistributionDefaultValue.Tabs;
		public const string Cards = SettingsTemplateElement.ComponentsDistributionDefaultValue.Cards;
	}
}
