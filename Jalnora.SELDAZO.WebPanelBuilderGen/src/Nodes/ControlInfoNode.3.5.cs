/*
 * Builds the settings of a control-info designer node and decides which of its properties are
 * shown and accepted. SetEditControlInfo fills a caller-supplied dictionary with the edit-control
 * settings and adds the suggest-related entries only when Suggest is on. IsVisibleProperty decides
 * per property name whether a property is shown, mostly from the node's own ControlType and
 * DataSourceFrom. IsValid decides whether a value is accepted, reading ControlType, InputType and
 * Suggest from the property bag, and hands several names to IsVisibleProperty. Both checks throw
 * WebPanelDesignerException for any name they don't list, so each property name routed to them
 * needs a case.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Diagnostics;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.UIParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Builders.General;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model.Built;

using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using dateExtension = Jalnora.Common.Helpers.DateExtensions;
using ATT = Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible  = false, ImageProperties = "ControlType" )]
	
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private  void SetEditControlInfo(ref Dictionary<String, object> properties)
        {
            // Enums are stored as their int values. Dictionary.Add throws ArgumentException on a
            // duplicate key, so the dictionary passed in must not already hold any of these keys.
            properties.Add("InputType", (int) InputType);
            properties.Add("ControlType", (int) ControlType);
            properties.Add("NotifyContextChange", NotifyContextChange);
            properties.Add("EditAutocomplete",(int)Suggest);
            // With Suggest off, only the four entries above are written. For example, Suggest None
            // yields just InputType, ControlType, NotifyContextChange and EditAutocomplete.
            if (Suggest == ATT.Suggest_Enum.Suggest) {
                properties.Add("CaseSensitive", CaseSensitive);
                // InstantiatedAttributes takes priority. When it is set, ControlRestrictedBy is
                // written and Conditions are ignored. When neither is set, no restriction key is
                // written at all.
                if (InstantiatedAttributes == null) {
                    if (Conditions != null) {
                        properties.Add("ControlWhere", this.ConditionString);
                    }
                } else {
                    properties.Add("ControlRestrictedBy", this.InstantiatedAttributesString);
                }
                properties.Add("FilterOperator", (int) FilterOperator);
                // Item values and descriptions are written only when they are based on a data
                // provider, and they pass through UnescapeString first. A null ItemValues or
                // ItemDescriptions skips its key.
                if (ItemValues != null && ItemValues.BasedOn == BasedOnType.DataProvider) {
                    properties.Add("ControlItemValues", this.UnescapeString(SelectedItemValues));
                }
                if (ItemDescriptions != null) {
                    if (ItemDescriptions.BasedOn == BasedOnType.DataProvider) {
						properties.Add("ControlItemDescription", this.UnescapeString(SelectedItemDescriptions));
					}
                }
				// These two keys are added whenever Suggest is on, so a null SortDescriptions
				// still produces a ControlSortDescription entry.
				properties.Add("ControlSortDescription", this.SortDescriptions);
                properties.Add("MaxItems", this.SuggestMaxItems);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag) 
	    {
            // Most cases compare the node's ControlType. For example, with ControlType Checkbox,
            // Values, CheckedValue and UncheckValue are visible, but RadioDirection and EmptyItem
            // are not.
            switch (propertyName) {
                case "ControlTitle":
                    return this.ControlType == LanviRaControlType_Enum.Edit;
                case "FilterOperator":
                case "CaseSensitive":
                    return (this.ControlType == LanviRaControlType_Enum.Edit);
                case "Values":
					return ControlType == LanviRaControlType_Enum.Radio || ControlType == LanviRaControlType_Enum.Switch || ControlType == LanviRaControlType_Enum.Checkbox || ControlType == LanviRaControlType_Enum.RangeDoubleSlider || ControlType == LanviRaControlType_Enum.TrackBar;
                case "RadioDirection":
                    return this.ControlType == LanviRaControlType_Enum.Radio;
                case "CheckedValue":
                case "UncheckValue":
                	return this.ControlType == LanviRaControlType_Enum.Checkbox;
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                	return this.ControlType == LanviRaControlType_Enum.Switch;                	
                case "ItemValues":
                case "ItemDescriptions":
                    // Unlike the data-provider cases below, this reads DataSourceFrom from the
                    // property bag as ATT.DataSourceFrom_Enum rather than using the node's
                    // DataSourceFrom.
                    return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.Values;
                case "DataProviderItemValues":
                case "DataProviderItemDetails":
                case "DataProviderItemImages":
                case "DataProviderItemTrailingText":
                case "DataProviderItemDescriptions":
                    // These are visible for any source other than Attribute or Values.
                    return DataSourceFrom != ControlDataSourceFrom_Enum.Attribute && DataSourceFrom != ControlDataSourceFrom_Enum.Values;
                case "EmptyItem":
                	return this.ControlType == LanviRaControlType_Enum.Combo;
                case "EmptyItemText":
                	// This depends on both the control type and the EmptyItem flag, so it shows
                	// only for a Combo with an empty item enabled.
                	return this.ControlType == LanviRaControlType_Enum.Combo && EmptyItem;
                case "StepperMinValue":
                case "StepperMaxValue":
                case "StepperStep":
                    return this.ControlType == LanviRaControlType_Enum.Stepper;
                case "Suggest":
                	return this.ControlType == LanviRaControlType_Enum.Edit;
                case "SuggestMaxItems":
                    // Unlike Suggest itself, this does not check ControlType, so any non-None
                    // Suggest makes it visible.
                    return (Suggest != ATT.Suggest_Enum.None);
            }
            // Names with no case throw instead of returning false.
            throw new WebPanelDesignerException(GetMessage("WWP_DESIGNER_NOTVALIDPROPERTYNAME", propertyName, this));
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
	    {
	        // Unlike IsVisibleProperty, this reads ControlType and InputType from the property bag
	        // as ATT enums, not from this node's LanviRaControlType_Enum.
	        switch (propertyName) {
	            case "ItemValues":
                case "DataProviderItemValues":
                case "DataProviderItemDetails":
                case "DataProviderItemImages":
                case "DataProviderItemTrailingText":
                    // Each of these names has a case in IsVisibleProperty.
                    return IsVisibleProperty(propertyName, propertyBag);
                case "DataProviderItemDescriptions":
                    ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // For Checkbox and Switch, any value is accepted. Other types defer to
                    // IsVisibleProperty, which has a case for this name.
                    if (controlType != ATT.ControlType_Enum.Checkbox && controlType != ATT.ControlType_Enum.Switch)
                    {
                        return IsVisibleProperty(propertyName, propertyBag);
                    }
                    return true;

                // This is valid for any source except Attribute, whatever the control type.
                case "ItemDescriptions":
                    return (DataSourceFrom != ControlDataSourceFrom_Enum.Attribute);
                case "EmptyItemText":
                    // Only FixedField input restricts EmptyItemText. In that case it needs a
                    // ComboBool control and a source other than Attribute; with any other
                    // InputType it is accepted.
                    if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.FixedField) {
                    	return ((propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.ComboBool) &&
                                (DataSourceFrom != ControlDataSourceFrom_Enum.Attribute));
                    } else {
                        return true;
                    }

                case "TrailingText":
                    if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.FixedField) {
                        // This follows the EmptyItemText pattern, except that the control type
                        // must be FixedField.
                        return ((propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.FixedField) &&
                                (DataSourceFrom != ControlDataSourceFrom_Enum.Attribute));
                    }
                    else {
                        return true;
                    }

                case "CheckedValue":
                case "UncheckValue":
                    // A null value is rejected only for a Checkbox whose source is Values. For
                    // example, a Checkbox with an Attribute source accepts null.
                    ATT.ControlType_Enum data = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (data != ATT.ControlType_Enum.Checkbox)
                    {
                        return true;
                    }
                    if (DataSourceFrom == ControlDataSourceFrom_Enum.Values) {
							return value != null;
                    }
                    return true;
                case "ItemValue":
                case "ItemDescription":
                case "ItemTrailingText":
                    // With FixedField input, these item fields are valid only when the source is
                    // Values.
                    if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.FixedField) {
                        return DataSourceFrom == ControlDataSourceFrom_Enum.Values;
                    }
                    return true;
                case "CommittedDescription":
			        // This and the cases below require a non-null value and ignore the property
			        // bag.
			        return value != null;
                case "Collection":
                    return value != null;
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return value != null;                
                case "SuggestMaxItems":
			        // This reads Suggest from the property bag, whereas IsVisibleProperty uses the
			        // node's own Suggest.
			        return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
            }
            // Names with no case throw a formatted message rather than returning false.
            throw new WebPanelDesignerException(String.Format("No valida: \"{0}\" (ControlInfo)", propertyName));
	    }
	}
}
