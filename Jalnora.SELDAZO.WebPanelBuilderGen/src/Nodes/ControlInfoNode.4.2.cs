/*
 * Builds the stored property set for an edit-style control and decides, per property name, whether
 * a control-info property is shown in the designer and whether a value for it is accepted.
 * SetEditControlInfo copies the node's fields into a dictionary the caller supplies, adding item
 * and condition entries only when their sources are set. IsVisibleProperty and IsValid both switch
 * on the property name, mostly reading the node's own ControlType and DataSourceFrom, while some
 * cases read ControlType, Suggest, InputType or DataProvider from the property bag instead.
 * IsValid calls IsVisibleProperty for the data provider item properties, so a hidden property of
 * that group always passes. Both throw WebPanelDesignerException for names they do not handle.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false,
        "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Adds entries with Dictionary.Add, which throws on a key already present, so the caller
        /// must pass a dictionary that has none of these keys yet; enums are stored as their int
        /// values.
        /// </summary>
        void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            // Item values get an entry only when they come from a data provider; the dependency is
            // built from the node's DataProvider and wrapped together with the item setting.
            if ((this.ItemValues != null) && (this.ItemValues.BasedOnType == BasedOnType.DataProvider))
            {
                var dependency = CreateReachingDependency(this.DataProvider);

                properties.Add("ControlItemValues",
                    ConvertToDependencyStorableValue(dependency, this.ItemValues));
            }

            // Uses the same DataProvider dependency as the item values, so both entries point at
            // one provider.
            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOnType == BasedOnType.DataProvider))
            {
                var dependency = CreateReachingDependency(this.DataProvider);

                properties.Add("ControlItemDescription",
                    ConvertToDependencyStorableValue(dependency, this.ItemDescriptions));
            }

            // Conditions that convert to an empty or whitespace-only string are left out entirely
            // rather than stored as an empty ControlWhere.
            if ((this.Conditions != null) && !string.IsNullOrEmpty(dataConditions.ConvertTo(this.Conditions).Trim()))
            {
                properties.Add("ControlWhere", dataConditions.ConvertTo(this.Conditions));
            }

            // Unlike the conditions, this entry is added whenever the attributes are non-null,
            // even if they convert to an empty string.
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", dataConditions.ConvertTo(this.InstantiatedAttributes));
            }

            // These entries are always written, whatever the control type or the suggest setting.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Returns whether the named property should be shown for the node's current settings;
        /// every name not listed in the switch throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    // For an Edit control the suggest settings show only while Suggest is not No;
                    // for any other type they show only on an Autocomplete control, so for example
                    // a ComboBox hides all three.
                    if (ControlType == LanviRaControlType_Enum.Edit)
                        return this.Suggest != Suggest_Enum.No;
                    return (this.ControlType == LanviRaControlType_Enum.Autocomplete);

                // These two read the control type from the property bag rather than from the node
                // field.
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

                case "UncheckValue":
                case "CheckedValue":
                case "ControlTitle":
                    return (this.ControlType == LanviRaControlType_Enum.CheckBox);

                case "Values":
                    return (this.ControlType == LanviRaControlType_Enum.ComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.ListBox)
                        || (this.ControlType == LanviRaControlType_Enum.RadioButton);

                case "RadioDirection":
                    return (this.ControlType == LanviRaControlType_Enum.RadioButton);

                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return (this.ControlType == LanviRaControlType_Enum.Switch);

                // EmptyItemText needs the EmptyItem flag set first and then the same control types
                // for which EmptyItem itself is shown.
                case "EmptyItemText":
                    if (!this.EmptyItem)
                        return false;
                    return (this.ControlType == LanviRaControlType_Enum.DynamicComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.DynamicListBox)
                        || (this.ControlType == LanviRaControlType_Enum.ComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.ListBox)
                        || (this.ControlType == LanviRaControlType_Enum.RadioButton)
                        || (this.ControlType == LanviRaControlType_Enum.GroupedComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.DynamicGroupedComboBox);

                case "EmptyItem":
                    return (this.ControlType == LanviRaControlType_Enum.DynamicComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.DynamicListBox)
                        || (this.ControlType == LanviRaControlType_Enum.ComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.ListBox)
                        || (this.ControlType == LanviRaControlType_Enum.RadioButton)
                        || (this.ControlType == LanviRaControlType_Enum.GroupedComboBox)
                        || (this.ControlType == LanviRaControlType_Enum.DynamicGroupedComboBox);

                case "StepperMaxValue":
                case "StepperMinValue":
                case "StepperStep":
                    return (this.ControlType == LanviRaControlType_Enum.Stepper);

                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemDetails":
                case "DataProviderItemImages":
                case "DataProviderItemTrailingText":
                    // As the data provider item resolvers decide: shown only for control types
                    // that take a data source, and only while the items come from a data provider.
                    return this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider
                        && System.Array.IndexOf(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty.ControlTypesWherePropertyApplies, this.ControlType) >= 0;
            }
            // Reached only for a name outside the switch; the message appends the node's Name to
            // help locate the node.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("IsVisibleProperty: Unknown Property" + propertyName + ". " + Name);
        }

        /// <summary>
        /// Returns whether a value is acceptable for the named property; cases that do not apply to
        /// the current control type return true rather than rejecting.
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlTypeVal;
            switch (propertyName)
            {
                // A checkbox needs a non-empty string for its checked and unchecked values; a
                // non-string value becomes null through the as cast and so is rejected.
                case "UncheckValue":
                case "CheckedValue":
                    controlTypeVal = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlTypeVal != ControlType_Enum.CheckBox)
                        return true;
                    return !string.IsNullOrEmpty(value as string);

                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemDetails":
                case "DataProviderItemImages":
                case "DataProviderItemTrailingText":
                    // Hidden properties, non-data-provider sources and a null value all pass, so
                    // only a value actually chosen for a visible data provider item is checked.
                    if (!IsVisibleProperty(propertyName, propertyBag))
                        return true;
                    if (DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
                        return true;
                    if (value == null)
                        return true;
                    // Resolves the DataProvider reference from the property bag and asks whether
                    // its SDT contains the chosen item.
                    return (SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false));

                // The item values case depends on ControlType, Suggest and InputType read from the
                // property bag.
                case "ItemValues":
                    controlTypeVal = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For Edit, a suggest setting other than No requires a value; with Suggest No
                    // a value is required only when InputType is Descriptions.
                    if (controlTypeVal == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No)
                            return (value != null);
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
                            return true;
                        return (value != null);
                    }

                    // Dynamic combo and list boxes require a value unless their items come from a
                    // data provider; every other control type accepts anything, including null.
                    if (controlTypeVal == ControlType_Enum.DynamicComboBox || controlTypeVal == ControlType_Enum.DynamicListBox)
                    {
                        if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                            return true;
                        return (value != null);
                    }

                    return true;

                // Same shape as ItemValues but without the Suggest check, so an Edit control needs
                // descriptions only when InputType is Descriptions.
                case "ItemDescriptions":
                    controlTypeVal = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlTypeVal == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
                            return true;
                        return (value != null);
                    }

                    if (controlTypeVal == ControlType_Enum.DynamicComboBox || controlTypeVal == ControlType_Enum.DynamicListBox)
                    {
                        if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                            return true;
                        return (value != null);
                    }

                    return true;
            }
            // Unlike the visibility check, this message does not include the node's Name.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("IsValid: Unknown Property" + propertyName);
        }
    }
}
