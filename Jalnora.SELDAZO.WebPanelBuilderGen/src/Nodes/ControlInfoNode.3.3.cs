/*
 * Part of a partial designer node class for a control's settings. It writes edit-control settings
 * into a property dictionary, decides which properties are visible from the control type, and
 * checks property values against the control type and data source. IsValid calls IsVisibleProperty
 * for the data-provider item properties, so those case lists in the two switches must stay in
 * step. A property name missing from either switch throws WebPanelDesignerException instead of
 * falling back to a default.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Collections.Generic;
using ControlType_Enum = Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum;
using InputType_Enum = Jalnora.Genexus.Common.Properties.ATT.InputType_Enum;
using Suggest_Enum = Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		/// <summary>
		/// Adds entries to the caller's dictionary with Dictionary.Add, which throws if a key is
		/// already present, so the dictionary must not yet hold any of these keys. Enum settings
		/// are stored as their int values.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			// Item values and descriptions are written as the name of the referenced object, found
			// through KBObject.Get, and only when they are based on an object.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Object)
			{
				properties.Add("ControlItemValues", KBObject.Get(KBObject.Model, ItemValues.ObjectKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Object)
			{
				properties.Add("ControlItemDescription", KBObject.Get(KBObject.Model, ItemDescriptions.ObjectKey).Name);
			}
			// Conditions that are empty or only whitespace are skipped, but when a condition is
			// added the untrimmed text is stored.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.ToString().Trim()))
			{
				properties.Add("ControlWhere", Conditions.ToString());
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.ToString());
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Returns whether the designer shows a property. Most cases test this node's ControlType
		/// field.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return ControlType == LanviRaControlType_Enum.CheckBox;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return ControlType == LanviRaControlType_Enum.Switch;
				case "InputType":
				case "Suggest":
					// Unlike the other cases, this one reads ControlType from the property bag
					// rather than from this node.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					// Suggest options show for an Edit control whose Suggest is not No, or for any
					// Autocomplete control. For example, an Edit control with Suggest set to No
					// hides them.
					if (ControlType == LanviRaControlType_Enum.Edit && Suggest != Suggest_Enum.No)
					{
						return true;
					}
					return ControlType == LanviRaControlType_Enum.Autocomplete;
				case "RadioDirection":
					return ControlType == LanviRaControlType_Enum.RadioButton;
				case "Values":
					return ControlType == LanviRaControlType_Enum.ComboBox
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton;
				case "EmptyItem":
					return ControlType == LanviRaControlType_Enum.DynamicComboBox
						|| ControlType == LanviRaControlType_Enum.DynamicListBox
						|| ControlType == LanviRaControlType_Enum.ComboBox
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton
						|| ControlType == LanviRaControlType_Enum.SearchableComboBox
						|| ControlType == LanviRaControlType_Enum.MultipleSelect;
				case "EmptyItemText":
					// The empty item's text shows only when EmptyItem is set and the control is
					// one of the seven types that show EmptyItem.
					if (!EmptyItem)
					{
						return false;
					}
					return ControlType == LanviRaControlType_Enum.DynamicComboBox
						|| ControlType == LanviRaControlType_Enum.DynamicListBox
						|| ControlType == LanviRaControlType_Enum.ComboBox
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton
						|| ControlType == LanviRaControlType_Enum.SearchableComboBox
						|| ControlType == LanviRaControlType_Enum.MultipleSelect;
				case "StepperMinValue":
				case "StepperStep":
				case "StepperMaxValue":
					return ControlType == LanviRaControlType_Enum.Stepper;
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProviderItemDetails":
				case "DataProviderItemImages":
				case "DataProviderItemTrailingText":
					// Both conditions must hold: the control is a dynamic combo box or list box,
					// and its data source is a data provider.
					return (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox)
						&& DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;
				default:
					throw new WebPanelDesignerException(string.Format(DesignerMessages.MethodOrPropertyNotSupported, propertyName, TypeDescriptor.Name));
			}
		}

		/// <summary>
		/// Returns true when a value is acceptable. Cases that do not apply to the current control
		/// type pass without checking the value.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType != ControlType_Enum.CheckBox)
					{
						return true;
					}
					// For a checkbox, the value fails if it is null, empty or not a string,
					// because "as string" turns a non-string into null.
					return !string.IsNullOrEmpty(value as string);
				}
				case "ItemValues":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						// An Edit control needs ItemValues when it suggests or when InputType is
						// Descriptions. For example, Suggest No with another InputType accepts
						// null.
						if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No
							|| propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
					{
						// Dynamic lists fed from a data provider need no ItemValues. Any other
						// source requires a non-null value.
						if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						return value != null;
					}
					return true;
				}
				case "ItemDescriptions":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						// For Edit controls, ItemDescriptions is required only when InputType is
						// Descriptions.
						if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
						{
							return true;
						}
						return value != null;
					}
					if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
					{
						if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						return value != null;
					}
					return true;
				}
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProviderItemDetails":
				case "DataProviderItemImages":
				case "DataProviderItemTrailingText":
					// Hidden properties, sources other than a data provider, and null values all
					// pass. Only a value that is set is checked against the data provider named in
					// the bag's DataProvider property.
					if (!IsVisibleProperty(propertyName, propertyBag))
					{
						return true;
					}
					if (DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
					{
						return true;
					}
					if (value == null)
					{
						return true;
					}
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				default:
					throw new WebPanelDesignerException(string.Format(DesignerMessages.PropertyNotSupported, propertyName));
			}
		}
	}
}
