/*
 * Registers the control-info property definitions on a pattern element's custom properties by
 * appending each definition to properties.Properties. The code sits inside the GarmeLin namespace,
 * so an unqualified name resolves to a class declared in that namespace before the using
 * directives are searched. That picks this pattern's subclasses where they exist. Names that are
 * fully qualified point to the shared library's definitions. The numeric and phone-input groups
 * are added by their own helpers partway through the sequence.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public static class ControlInfoPropertiesHelper
	{
		/// <summary>
		/// Appends definitions in the order written here. No step checks for entries that are
		/// already present, so calling it again on the same object adds every definition a second
		/// time.
		/// </summary>
		public static void AddPropertyDefinitions(PatternElementCustomProperties properties)
		{
			// These unqualified names resolve to the subclasses in this namespace, which are bound
			// to ControlInfoResolverProxy, rather than to the same-named base definitions.
			properties.Properties.Add(ControlTypeProperty.Instance.Definition);
			properties.Properties.Add(InputTypeProperty.Instance.Definition);
			properties.Properties.Add(FilterOperatorProperty.Instance.Definition);
			properties.Properties.Add(CaseSensitiveProperty.Instance.Definition);
			properties.Properties.Add(SuggestMaxItemsProperty.Instance.Definition);

			// Fully qualified, so these add the shared library's definitions directly. This
			// pattern declares no subclass for them.
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.Definition);

			// Definitions tied to the control's data source come next. The proxy's
			// GetDataSourceFrom reads this DatasourceFrom definition.
			properties.Properties.Add(ControlInfoValuesProperty.Instance.Definition);
			properties.Properties.Add(DatasourceFromProperty.Instance.Definition);
			properties.Properties.Add(DatasourceDataProviderProperty.Instance.Definition);
			properties.Properties.Add(DatasourceDataproviderParametersProperty.Instance.Definition);
			properties.Properties.Add(DataProviderItemValuesProperty.Instance.Definition);
			properties.Properties.Add(DataProviderItemDescriptionsProperty.Instance.Definition);
			properties.Properties.Add(DataproviderItemImagesProperty.Instance.Definition);
			properties.Properties.Add(DataproviderItemDetailsProperty.Instance.Definition);
			properties.Properties.Add(DataproviderItemTrailingTextProperty.Instance.Definition);
			properties.Properties.Add(ShowSelectionAsTagsProperty.Instance.Definition);
			properties.Properties.Add(HeaderMaxVisibleItemsProperty.Instance.Definition);
			properties.Properties.Add(EmptyItemProperty.Instance.Definition);
			properties.Properties.Add(EmptyItemTextProperty.Instance.Definition);

			// Item-level definitions. ItemValues and Conditions carry the dedicated resolvers set
			// up in their constructors.
			properties.Properties.Add(ItemValuesProperty.Instance.Definition);
			properties.Properties.Add(ItemDescriptionsProperty.Instance.Definition);
			properties.Properties.Add(ItemImagesProperty.Instance.Definition);
			properties.Properties.Add(ItemDetailsProperty.Instance.Definition);
			properties.Properties.Add(ItemTrailingTextProperty.Instance.Definition);
			properties.Properties.Add(ItemCategoryProperty.Instance.Definition);
			properties.Properties.Add(ConditionsProperty.Instance.Definition);
			properties.Properties.Add(InstantiatedAttributesProperty.Instance.Definition);
			properties.Properties.Add(SortDescriptionsProperty.Instance.Definition);
			properties.Properties.Add(IncludeSearchProperty.Instance.Definition);
			properties.Properties.Add(SearchFieldInviteMessageProperty.Instance.Definition);
			properties.Properties.Add(NoResultsFoundTextProperty.Instance.Definition);
			properties.Properties.Add(EnableAddItemProperty.Instance.Definition);
			properties.Properties.Add(AddItemCaptionProperty.Instance.Definition);
			properties.Properties.Add(AddItemComponentProperty.Instance.Definition);
			properties.Properties.Add(AddItemComponentParametersProperty.Instance.Definition);
			properties.Properties.Add(AddItemComponentTitleProperty.Instance.Definition);
			properties.Properties.Add(ToggleStyleProperty.Instance.Definition);
			// This definition's accessors return the IncludeSearch, EnableAddItem,
			// AddItemComponent, ControlType and ItemDescriptions singletons of this namespace, all
			// of which are registered in this method.
			properties.Properties.Add(SetAsContextualDefaultForCtlProperty.Instance.Definition);
			properties.Properties.Add(SwitchOnProperty.Instance.Definition);
			properties.Properties.Add(SwitchOffProperty.Instance.Definition);
			properties.Properties.Add(MaskProperty.Instance.Definition);
			properties.Properties.Add(IsNumericMaskProperty.Instance.Definition);
			properties.Properties.Add(CasingProperty.Instance.Definition);
			properties.Properties.Add(OutputValueProperty.Instance.Definition);
			properties.Properties.Add(DecimalSeparatorInputProperty.Instance.Definition);
			properties.Properties.Add(ImageRegionsDefinitionDataproviderProperty.Instance.Definition);
			properties.Properties.Add(ImageRegionsDefinitionDataproviderParametersProperty.Instance.Definition);

			properties.Properties.Add(ColorOptionPickerDataproviderProperty.Instance.Definition);
			properties.Properties.Add(ColorOptionPickerDataproviderParametersProperty.Instance.Definition);

			// The helpers append to the same collection, so their definitions land at this point
			// in the sequence.
			NumericControlTypePropertiesHelper.AddPropertyDefinitions(properties);
			PhoneInputControlTypePropertiesHelper.AddPropertyDefinitions(properties);

			properties.Properties.Add(EnableClearSelectionActionProperty.Instance.Definition);
			properties.Properties.Add(ClearSelectionActionCaptionProperty.Instance.Definition);

			properties.Properties.Add(EnableSelectAllActionProperty.Instance.Definition);
			properties.Properties.Add(SelectAllCaptionProperty.Instance.Definition);

			properties.Properties.Add(ControlInfoCollectionMaxSelectionSizeProperty.Instance.Definition);

			// Registers this namespace's Suggest definition. The proxy's GetSuggestValue reads the
			// raw "Suggest" value from the bag instead of going through this definition.
			properties.Properties.Add(SuggestProperty.Instance.Definition);
			properties.Properties.Add(NotifyContextChangeProperty.Instance.Definition);

			properties.Properties.Add(FCKEditorWidthProperty.Instance.Definition);
			properties.Properties.Add(FCKEditorHeightProperty.Instance.Definition);
			properties.Properties.Add(FCKEditorToolbarProperty.Instance.Definition);
			properties.Properties.Add(FCKEditorToolbarCanCollapseProperty.Instance.Definition);
			properties.Properties.Add(FCKEditorToolbarExpandedProperty.Instance.Definition);

			// The date pieces use the shared library's definitions, while the hour and minute
			// invite messages below use the proxy-bound subclasses from this namespace.
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MinimumDateExpressionProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MaximumDateExpressionProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DayInviteMessageProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MonthInviteMessageProperty.Instance.Definition);
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.YearInviteMessageProperty.Instance.Definition);
			properties.Properties.Add(HourInviteMessageProperty.Instance.Definition);
			properties.Properties.Add(MinuteInviteMessageProperty.Instance.Definition);
            
			properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowMonthAsProperty.Instance.Definition);
          properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FieldControlTypeProperty.Instance.Definition);
          properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DateFieldOrderProperty.Instance.Definition);
          
			// The time-of-day definitions here all resolve to the proxy-bound subclasses declared
			// in this namespace.
			properties.Properties.Add(HourFormatProperty.Instance.Definition);
            properties.Properties.Add(StartHourProperty.Instance.Definition);
            properties.Properties.Add(EndHourProperty.Instance.Definition);
            properties.Properties.Add(MinuteStepProperty.Instance.Definition);
		}
	}
}
