/*
 * Builds the control settings for a web panel designer node, decides which properties the property
 * grid shows, and checks property values, all based on the control type and data source.
 * SetEditControlInfo copies the node's edit-related fields into a property dictionary.
 * IsVisibleProperty and IsValid read the control type partly from the property bag and partly from
 * the node's own fields. IsValid calls IsVisibleProperty for the data provider item properties.
 * Both methods throw WebPanelDesignerException for any property name their switch does not list.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), ImageProperties = nameof(ControlType), InternalNameVisible = false)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{

		/// <summary>
		/// Uses Dictionary.Add, which throws if a key is already there, so the dictionary must not
		/// already hold any of these keys. Keys whose condition fails below are left out entirely
		/// rather than set to null.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// Enum values are stored as their int codes, not as enum objects.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			// Values and descriptions are written only when they come from static values. With any
			// other source, or when null, the key is absent.
			if (ItemValues != null && ItemValues.BasedOnType == BasedOnType.StaticValues)
				properties.Add("ControlItemValues", JoinWithSemicolon(this.GetValuesStructuresList(), ItemValues.PropertyList()));
			if (ItemDescriptions != null && ItemDescriptions.BasedOnType == BasedOnType.StaticValues)
				properties.Add("ControlItemDescription", JoinWithSemicolon(this.GetValuesStructuresList(), ItemDescriptions.PropertyList()));
			// A condition that is empty or only whitespace is skipped. When written, the untrimmed
			// text is stored.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.ToString().Trim()))
				properties.Add("ControlWhere", Conditions.ToString());
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.ToString());
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "InputType":
				case "Suggest":
					// Reads ControlType_Enum from the property bag. The cases below read the
					// node's own ControlType field instead.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "FilterOperator":
				case "SuggestMaxItems":
				case "CaseSensitive":
					// For EDIT, these are shown only when Suggest is not No. For any other type,
					// they are shown only for SUGGEST_EDIT. So EDIT with Suggest No hides them,
					// and SUGGEST_EDIT shows them whatever Suggest is.
					return this.ControlType == LanviRaControlType_Enum.EDIT ? this.Suggest != Suggest_Enum.No : this.ControlType == LanviRaControlType_Enum.SUGGEST_EDIT;
				case "EmptyItemText":
					// The empty item text is shown only when EmptyItem is on and the type is one
					// of the seven list-style types that also show EmptyItem.
					if (!this.EmptyItem)
						return false;
					return this.ControlType == LanviRaControlType_Enum.DYNAMIC_COMBO || this.ControlType == LanviRaControlType_Enum.DYNAMIC_LIST_BOX || this.ControlType == LanviRaControlType_Enum.COMBO || this.ControlType == LanviRaControlType_Enum.LIST_BOX || this.ControlType == LanviRaControlType_Enum.RADIO_BUTTON || this.ControlType == LanviRaControlType_Enum.SEARCHABLE_COMBO || this.ControlType == LanviRaControlType_Enum.MULTIPLE_SELECT_COMBO;
				case "EmptyItem":
					return this.ControlType == LanviRaControlType_Enum.DYNAMIC_COMBO || this.ControlType == LanviRaControlType_Enum.DYNAMIC_LIST_BOX || this.ControlType == LanviRaControlType_Enum.COMBO || this.ControlType == LanviRaControlType_Enum.LIST_BOX || this.ControlType == LanviRaControlType_Enum.RADIO_BUTTON || this.ControlType == LanviRaControlType_Enum.SEARCHABLE_COMBO || this.ControlType == LanviRaControlType_Enum.MULTIPLE_SELECT_COMBO;
				case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					return this.ControlType == LanviRaControlType_Enum.CHECKBOX;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return this.ControlType == LanviRaControlType_Enum.TOGGLE_TEXT;
				case "RadioDirection":
					return this.ControlType == LanviRaControlType_Enum.RADIO_BUTTON;
				case "Values":
					return this.ControlType == LanviRaControlType_Enum.COMBO || this.ControlType == LanviRaControlType_Enum.LIST_BOX || this.ControlType == LanviRaControlType_Enum.RADIO_BUTTON;
				case "StepperMinValue":
				case "StepperMaxValue":
				case "StepperStep":
					return this.ControlType == LanviRaControlType_Enum.STEPPER;
				case "DataProviderItemDetails":
				case "DataProviderItemDescriptions":
				case "DataProviderItemImages":
				case "DataProviderItemTrailingText":
				case "DataProviderItemValues":
					// Both conditions must hold: the control is a dynamic combo or list box, and
					// its data comes from a data provider.
					return (this.ControlType == LanviRaControlType_Enum.DYNAMIC_COMBO || this.ControlType == LanviRaControlType_Enum.DYNAMIC_LIST_BOX) && this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;
				default:
					// Unlisted names throw, and the message includes this node's key.
					throw new WebPanelDesignerException(MessagesHelper.GetMessage("WebPanelControlBuilderPropertyNotSupported", propertyName, GetKey()));
			}
		}

		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					// A checkbox needs a non-empty string. A value that is not a string becomes
					// null through `as`, so it fails. Every other control type accepts any value.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ? !string.IsNullOrEmpty(value as string) : true;
				case "ItemValues":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
						{
							// An edit with suggest on needs a value whatever its InputType.
							// Without suggest, a value is needed only when InputType is
							// Descriptions.
							if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No)
								return value != null;
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions ? value != null : true;
						}
						if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
							return DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider ? true : value != null;
						return true;
					}
				case "ItemDescriptions":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions ? value != null : true;
						if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
							return DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider ? true : value != null;
						return true;
					}
				case "DataProviderItemDetails":
				case "DataProviderItemDescriptions":
				case "DataProviderItemImages":
				case "DataProviderItemTrailingText":
				case "DataProviderItemValues":
					// A hidden property, a source other than a data provider, or a null value
					// passes. Otherwise the value must pass SDTDataProviderContainsItem against
					// the data provider resolved from the bag's DataProvider reference.
					if (!IsVisibleProperty(propertyName, propertyBag) || DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
			}
			// Names the switch does not handle end here. Unlike in IsVisibleProperty, the message
			// does not include the node key.
			throw new WebPanelDesignerException(MessagesHelper.GetMessage("WebPanelControlBuilderPropertyNotSupported", propertyName));
		}
	}
}
