/*
 * Decides which properties of a single control node are shown in the designer, whether a value
 * entered for one is acceptable, and how edit-control settings are packed into a dictionary keyed
 * by property name. Visibility and validity depend on the control type, read either from this
 * node's own ControlType or from the property bag passed in, together with Suggest, InputType,
 * EmptyItem and DataSourceFrom. IsValid calls IsVisibleProperty for the data provider item
 * properties, so a hidden one of those is accepted whatever its value. Both switch methods throw
 * WebPanelDesignerException for any property name they do not list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.Attribute;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.K2BTypes;
using Jalnora.SELDAZO.Common.WorkWithControls;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Util;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types.Collections;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serializer;
using Artech.LanviRa.Utils.UI;
using Artech.Architecture.Common.Objects.Descriptors;
using Artech.Architecture.Common.Objects.Packages;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType" )]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Uses Dictionary.Add, which throws ArgumentException on a key that is already present, so
        /// the dictionary passed in must not hold any of these keys yet, and a second call on the
        /// same dictionary fails. Enum values are stored as their int values.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);

            // The item values and descriptions entries are written only when they are based on an
            // expression, and are passed through AsUnloacalized with the parent definition's
            // DataProvider. Otherwise the key is left out entirely rather than stored as null.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Expression)
                properties.Add("ControlItemValues", this.AsUnloacalized(this.ControlParentDefinition.DataProvider, this.ItemValues));
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Expression)
                properties.Add("ControlItemDescription", this.AsUnloacalized(this.ControlParentDefinition.DataProvider, this.ItemDescriptions));

            // ControlWhere is added only when the record reference of Conditions converts to a
            // non-empty string, so a reference whose string form is empty leaves the key out.
            if (this.Conditions != null && !string.IsNullOrEmpty(Convert.ToString(this.AsRecordReference(this.Conditions))))
                properties.Add("ControlWhere", this.AsRecordReference(this.Conditions));
            // Unlike ControlWhere, ControlRestrictedBy is added whenever InstantiatedAttributes is
            // non-null, with no check on its contents.
            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.AsRecordReference(this.InstantiatedAttributes));
            // The remaining five entries are added for every control, whatever its type or Suggest
            // setting.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Returns whether the named property should be shown. Most cases read this node's
        /// ControlType, but InputType and Suggest read the control type from the property bag
        /// instead.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                #region Content
                // ControlTitle is shown only for a check box.
                case "ControlTitle":
                    return ControlType == LanviRaControlType_Enum.CheckBox;

                #endregion
                #region Input
                // Because the type comes from the bag, these follow a control type change held in
                // the bag even if the node's own ControlType still holds the previous value.
                case "InputType":
                case "Suggest":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

                #endregion
                #region WorkWith
                // Static value lists apply only to ComboBox, ListBox and RadioButton.
                case "Values":
                    return (ControlType == LanviRaControlType_Enum.ComboBox ||
                            ControlType == LanviRaControlType_Enum.ListBox ||
                            ControlType == LanviRaControlType_Enum.RadioButton);

                case "StepperMinValue":
                case "StepperMaxValue":
                case "StepperStep":
                    // Stepper belongs to LanviRaControlTypeEx_Enum, not to
                    // LanviRaControlType_Enum, so the control type is compared as an int.
                    // ColorPalette, DynamicRadioButton and Autocomplete are compared the same way.
                    return (int)ControlType == LanviRaControlTypeEx_Enum.Stepper;
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return ControlType == LanviRaControlType_Enum.Switch;
                case "CheckedValue":
                case "UncheckValue":
                    return ControlType == LanviRaControlType_Enum.CheckBox;
                // For an Edit with Suggest set to None these stay hidden. An Autocomplete control
                // shows them regardless of Suggest.
                case "SuggestMaxItems":
                case "CaseSensitive":
                case "FilterOperator":
                    return (ControlType == LanviRaControlType_Enum.Edit && Suggest != ATT.Suggest_Enum.None) ||
                           (int)ControlType == LanviRaControlTypeEx_Enum.Autocomplete;
                case "RadioDirection":
                    return (ControlType == LanviRaControlType_Enum.RadioButton);
                // Shown only for DynamicComboBox or DynamicListBox whose data comes from a data
                // provider; with any other data source they are hidden.
                case "DataProviderItemImages":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemTrailingText":
                case "DataProviderItemDetails":
                    return (ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                            ControlType == LanviRaControlType_Enum.DynamicListBox) &&
                           DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;
                #endregion
                #region Empty item
                // Seven control types can offer an empty item: the two dynamic lists, the three
                // static list types, ColorPalette and DynamicRadioButton.
                case "EmptyItem":
                    return (ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                            ControlType == LanviRaControlType_Enum.DynamicListBox ||
                            ControlType == LanviRaControlType_Enum.ComboBox ||
                            ControlType == LanviRaControlType_Enum.ListBox ||
                            ControlType == LanviRaControlType_Enum.RadioButton ||
                            (int)ControlType == LanviRaControlTypeEx_Enum.ColorPalette ||
                            (int)ControlType == LanviRaControlTypeEx_Enum.DynamicRadioButton);

                // Same seven types as EmptyItem, and additionally EmptyItem must be true, so the
                // text is hidden while the empty item is switched off.
                case "EmptyItemText":
                    return EmptyItem &&
                           (ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                            ControlType == LanviRaControlType_Enum.DynamicListBox ||
                            ControlType == LanviRaControlType_Enum.ComboBox ||
                            ControlType == LanviRaControlType_Enum.ListBox ||
                            ControlType == LanviRaControlType_Enum.RadioButton ||
                            (int)ControlType == LanviRaControlTypeEx_Enum.ColorPalette ||
                            (int)ControlType == LanviRaControlTypeEx_Enum.DynamicRadioButton);
                #endregion

                // The message includes both the unknown property name and this node's Name.
                default:
                    throw new WebPanelDesignerException(string.Format(Resources.UnknownVisibleProperty, propertyName, this.Name));
            }
        }

        #endregion

        #region INodeValidProperty Members

        /// <summary>
        /// Returns false when a value is required but missing or unacceptable for the current
        /// settings. The control type is always read from the property bag here.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // For Edit, descriptions are required only when InputType is Descriptions. For the
                // two dynamic lists they are optional when fed by a data provider and required
                // otherwise. Every other control type accepts any value, including null.
                case "ItemDescriptions":

                    // The variable is scoped to the whole switch block, which is why later cases
                    // assign to it without redeclaring it.
                    ATT.ControlType_Enum type = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (type == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (type == ATT.ControlType_Enum.DynamicComboBox || type == ATT.ControlType_Enum.DynamicListBox)
                    {
                        if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                            return true;
                        return value != null;
                    }
                    return true;
                case "ItemValues":

                    type = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (type == ATT.ControlType_Enum.Edit)
                    {
                        // Example: an Edit with Suggest other than None requires item values even
                        // if InputType is not Descriptions. With Suggest None and any other input
                        // type, null is accepted.
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                            propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (type == ATT.ControlType_Enum.DynamicComboBox || type == ATT.ControlType_Enum.DynamicListBox)
                    {
                        if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                            return true;
                        return value != null;
                    }
                    return true;

                // On a check box both values must be non-empty strings. A value that is not a
                // string becomes null through the as cast and is rejected.
                case "CheckedValue":
                case "UncheckValue":
                    type = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (type == ATT.ControlType_Enum.CheckBox)
                        return !string.IsNullOrEmpty(value as string);
                    return true;

                case "DataProviderItemImages":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemTrailingText":
                case "DataProviderItemDetails":
                    // A hidden property is valid whatever it holds, so the item check below runs
                    // only for dynamic lists fed by a data provider.
                    if (!IsVisibleProperty(propertyName, propertyBag))
                        return true;
                    if (DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
                        return true;
                    // Null is accepted because these properties are optional; only a value that is
                    // actually given is checked.
                    if (value == null)
                        return true;
                    // The data provider reference is read from the property bag, converted with
                    // KBObjectReferenceToDataProvider, and the value must then be an item found by
                    // SDTDataProviderContainsItem.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

                // Unlike the visibility check, this message carries only the property name.
                default:
                    throw new WebPanelDesignerException(string.Format(Resources.UnknownValidProperty, propertyName));
            }
        }
        #endregion
    }
}
