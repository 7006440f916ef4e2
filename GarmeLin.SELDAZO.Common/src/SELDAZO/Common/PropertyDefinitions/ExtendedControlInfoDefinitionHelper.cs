/*
 * Registers a fixed set of property definitions on a pattern element's custom properties, so that
 * the element carries each extended control setting listed below. The one method reads each
 * property's shared Instance, takes its Definition and appends it to the given collection in
 * source order, and the method itself does no duplicate check.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public static class ExtendedControlInfoDefinitionHelper
	{
		/// <summary>
		/// Throws NullReferenceException when properties is null, because the first statement
		/// dereferences it; definitions added before any later failure stay in the collection.
		/// </summary>
		public static void AddPropertyDefinitions(PatternElementCustomProperties properties)
		{
			// Datasource settings and per-item field mappings (values, descriptions, images,
			// details, trailing text, category), followed by conditions, instantiated attributes
			// and sort descriptions.
			properties.Properties.Add(DatasourceFromProperty.Instance.Definition);
			properties.Properties.Add(ItemValuesProperty.Instance.Definition);
			properties.Properties.Add(ItemDescriptionsProperty.Instance.Definition);
			properties.Properties.Add(ItemImagesProperty.Instance.Definition);
			properties.Properties.Add(ItemDetailsProperty.Instance.Definition);
			properties.Properties.Add(ItemTrailingTextProperty.Instance.Definition);
			properties.Properties.Add(ItemCategoryProperty.Instance.Definition);
			properties.Properties.Add(ConditionsProperty.Instance.Definition);
			properties.Properties.Add(InstantiatedAttributesProperty.Instance.Definition);
			properties.Properties.Add(SortDescriptionsProperty.Instance.Definition);
			// Data provider counterparts of the item mappings, starting with the provider and its
			// parameters.
			properties.Properties.Add(DatasourceDataProviderProperty.Instance.Definition);
			properties.Properties.Add(DatasourceDataproviderParametersProperty.Instance.Definition);
			properties.Properties.Add(DataProviderItemValuesProperty.Instance.Definition);
			properties.Properties.Add(DataProviderItemDescriptionsProperty.Instance.Definition);
			properties.Properties.Add(DataproviderItemImagesProperty.Instance.Definition);
			properties.Properties.Add(DataproviderItemDetailsProperty.Instance.Definition);
			properties.Properties.Add(DataproviderItemTrailingTextProperty.Instance.Definition);
			// Search and add-item options, including the component used for new items and its
			// parameters.
			properties.Properties.Add(IncludeSearchProperty.Instance.Definition);
			properties.Properties.Add(SearchFieldInviteMessageProperty.Instance.Definition);
			properties.Properties.Add(NoResultsFoundTextProperty.Instance.Definition);
			properties.Properties.Add(EnableAddItemProperty.Instance.Definition);
			properties.Properties.Add(AddItemCaptionProperty.Instance.Definition);
			properties.Properties.Add(NewItemComponentProperty.Instance.Definition);
			properties.Properties.Add(NewItemComponentParametersProperty.Instance.Definition);
			// Toggle, mask, casing and output formatting options.
			properties.Properties.Add(ToggleStyleProperty.Instance.Definition);
			properties.Properties.Add(SwitchOnProperty.Instance.Definition);
			properties.Properties.Add(SwitchOffProperty.Instance.Definition);
			properties.Properties.Add(MaskProperty.Instance.Definition);
			properties.Properties.Add(IsNumericMaskProperty.Instance.Definition);
			properties.Properties.Add(CasingProperty.Instance.Definition);
			properties.Properties.Add(OutputValueProperty.Instance.Definition);
			properties.Properties.Add(DecimalSeparatorInputProperty.Instance.Definition);
			// Each data provider property in this last group is directly followed by its matching
			// parameters property.
			properties.Properties.Add(ImageRegionsDefinitionDataproviderProperty.Instance.Definition);
			properties.Properties.Add(ImageRegionsDefinitionDataproviderParametersProperty.Instance.Definition);
			properties.Properties.Add(ColorOptionPickerDataproviderProperty.Instance.Definition);
			properties.Properties.Add(ColorOptionPickerDataproviderParametersProperty.Instance.Definition);
		}
	}
}
