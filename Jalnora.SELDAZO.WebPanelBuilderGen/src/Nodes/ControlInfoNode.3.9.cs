/*
 * Backs a control node in a web panel designer: it decides which control properties are shown,
 * validates values entered for them, and copies edit-control settings into a property dictionary.
 * Visibility depends mostly on the node's own ControlType, together with Suggest, EmptyItem and
 * DataSourceFrom. Some checks instead read ControlType_Enum values from the supplied property bag.
 * IsValid calls IsVisibleProperty for the data-provider item properties, so a hidden property of
 * that group passes validation. A null or unrecognized property name makes either method throw
 * WebPanelDesignerException carrying an invalid-property message.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Properties;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Artech.Genexus.Common.Properties.ATT;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Architecture.Common.Objects;

    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, ImageProperties="ControlType")]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Writes edit-control settings into the caller's dictionary, storing enum values as ints.
        /// Dictionary.Add throws ArgumentException on a duplicate key, so the dictionary must not
        /// already contain any of these keys, and a second call on the same dictionary fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int) this.ControlType);
            properties.Add("EditAutocomplete", (int) this.Suggest);
            properties.Add("InputType", (int) this.InputType);
            // Item values and descriptions are copied only when they are based on a reference;
            // with any other BasedOnType, or when they are null, their keys are left out.
            if ((this.ItemValues != null) && (this.ItemValues.BasedOnType == BasedOnType.Reference))
            {
                properties.Add("ControlItemValues", this.ItemValues.GetValuesFromReference());
            }
            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOnType == BasedOnType.Reference))
            {
                properties.Add("ControlItemDescription", this.ItemDescriptions.GetValuesFromReference());
            }
            // Conditions are stored only when their reference value renders as a non-empty string;
            // GetValuesFromReference is called once for the test and again for the stored value.
            if ((this.Conditions != null) && !string.IsNullOrEmpty(this.Conditions.GetValuesFromReference().ToString()))
            {
                properties.Add("ControlWhere", this.Conditions.GetValuesFromReference());
            }
            // InstantiatedAttributes only has to be non-null here, with no BasedOnType or
            // emptiness check.
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.GetValuesFromReference());
            }
            // The remaining five keys are added on every call, whatever the control type.
            properties.Add("FilterOperator", (int) this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Returns one answer per known property name by comparing the control type with the types
        /// that use that property. Most branches use base.ControlType (LanviRaControlType_Enum),
        /// while Suggest and InputType read ControlType_Enum from the property bag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            string str;
            // A null name skips every branch and reaches the throw at the end.
            if ((str = propertyName) != null)
            {
                if (str == "RadioDirection")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Radio);
                }
                if (str == "UncheckValue")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Checkbox);
                }
                if (str == "SwitchCheckedValue")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Switch);
                }
                if (str == "SwitchUncheckedValue")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Switch);
                }
                if (str == "CheckedValue")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Checkbox);
                }
                if (str == "EmptyItem")
                {
                    // EmptyItem is shown for seven list-like types: dynamic combo, dynamic list
                    // box, combo, list box, radio, searchable combo and select list.
                    return ((base.ControlType == LanviRaControlType_Enum.DynamicCombo) || (base.ControlType == LanviRaControlType_Enum.DynamicListBox) || (base.ControlType == LanviRaControlType_Enum.Combo) || (base.ControlType == LanviRaControlType_Enum.ListBox) || (base.ControlType == LanviRaControlType_Enum.Radio) || (base.ControlType == LanviRaControlType_Enum.SearchableCombo) || (base.ControlType == LanviRaControlType_Enum.SelectList));
                }
                if (str == "EmptyItemText")
                {
                    // EmptyItemText also requires EmptyItem to be on; for example, a Combo with
                    // EmptyItem false hides the text.
                    if (!this.EmptyItem)
                    {
                        return false;
                    }
                    return ((base.ControlType == LanviRaControlType_Enum.DynamicCombo) || (base.ControlType == LanviRaControlType_Enum.DynamicListBox) || (base.ControlType == LanviRaControlType_Enum.Combo) || (base.ControlType == LanviRaControlType_Enum.ListBox) || (base.ControlType == LanviRaControlType_Enum.Radio) || (base.ControlType == LanviRaControlType_Enum.SearchableCombo) || (base.ControlType == LanviRaControlType_Enum.SelectList));
                }
                if (str == "StepperMinValue")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Stepper);
                }
                if (str == "StepperMaxValue")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Stepper);
                }
                if (str == "StepperStep")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Stepper);
                }
                if (str == "Suggest")
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                }
                if (str == "InputType")
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                }
                // For an Edit, these suggestion settings appear only when Suggest is not No, while
                // a SearchBox always shows them. An Edit with Suggest set to No hides all three.
                if (((str == "FilterOperator") || (str == "CaseSensitive")) || (str == "SuggestMaxItems"))
                {
                    return (((base.ControlType == LanviRaControlType_Enum.Edit) && (base.Suggest != Suggest_Enum.No)) || (base.ControlType == LanviRaControlType_Enum.SearchBox));
                }
                if (str == "Values")
                {
                    return ((base.ControlType == LanviRaControlType_Enum.Combo) || (base.ControlType == LanviRaControlType_Enum.ListBox) || (base.ControlType == LanviRaControlType_Enum.Radio));
                }
                if (str == "ControlTitle")
                {
                    return (base.ControlType == LanviRaControlType_Enum.Checkbox);
                }
                // These five properties need a dynamic combo or dynamic list box whose
                // DataSourceFrom is DataProvider; either condition alone is not enough.
                if ((str == "DataProviderItemValues") || (str == "DataProviderItemDescriptions") || (str == "DataProviderItemTrailingText") || (str == "DataProviderItemImages") || (str == "DataProviderItemDetails"))
                {
                    return (((base.ControlType == LanviRaControlType_Enum.DynamicCombo) || (base.ControlType == LanviRaControlType_Enum.DynamicListBox)) && (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider));
                }
            }
            // Any name not matched above ends here.
            throw new WebPanelDesignerException(this.UIServices.WebPanelBuilderGenMessages.GetInvalidProperty(propertyName, base.Type));
        }

        /// <summary>
        /// Returns true whenever a property does not apply to the current control. It returns false
        /// only when a required value is null or empty, or when a data-provider item cannot be
        /// found. Unknown names throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ControlType_Enum type;
            switch (propertyName)
            {
                case "ItemValues":
                    type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For an Edit, ItemValues is required when Suggest is anything but No; with
                    // Suggest No it is required only if InputType is Descriptions. For example,
                    // Suggest No with any other InputType accepts null.
                    if (type == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No)
                        {
                            return (value != null);
                        }
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
                        {
                            return true;
                        }
                        return (value != null);
                    }
                    // Dynamic combo and list box accept a null value only when the node's
                    // DataSourceFrom is DataProvider. DataSourceFrom comes from the node, not from
                    // the bag.
                    if ((type == ControlType_Enum.DynamicComboBox) || (type == ControlType_Enum.DynamicListBox))
                    {
                        return ((this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider) || (value != null));
                    }
                    return true;

                // Follows the same rules as ItemValues except that Suggest is ignored, so only
                // InputType Descriptions makes the value required for an Edit.
                case "ItemDescriptions":
                    type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (type == ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
                        {
                            return true;
                        }
                        return (value != null);
                    }
                    if ((type == ControlType_Enum.DynamicComboBox) || (type == ControlType_Enum.DynamicListBox))
                    {
                        return ((this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider) || (value != null));
                    }
                    return true;

                case "CheckedValue":
                case "UncheckValue":
                    type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For a CheckBox both values must be non-empty strings. A value that is not a
                    // string becomes null through the as cast and is rejected.
                    if (type != ControlType_Enum.CheckBox)
                    {
                        return true;
                    }
                    return !string.IsNullOrEmpty(value as string);

                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProviderItemTrailingText":
                case "DataProviderItemImages":
                case "DataProviderItemDetails":
                    // Returns true early when the property is hidden, when the source is not a
                    // data provider, or when the value is null. Only a visible, non-null value
                    // with a data-provider source goes on to the lookup.
                    if (!this.IsVisibleProperty(propertyName, propertyBag))
                    {
                        return true;
                    }
                    if (this.DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
                    {
                        return true;
                    }
                    if (value == null)
                    {
                        return true;
                    }
                    // Resolves the DataProvider reference held in the bag and checks that the
                    // value names an item in that provider's SDT. The lookup's result is returned
                    // as the validity.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
            }
            // A null or unlisted property name falls out of the switch to this throw.
            throw new WebPanelDesignerException(this.UIServices.WebPanelBuilderGenMessages.GetInvalidProperty(propertyName, base.Type));
        }
    }
}
