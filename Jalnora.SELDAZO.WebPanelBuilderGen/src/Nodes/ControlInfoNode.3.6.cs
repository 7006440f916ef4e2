/*
 * Supplies the control-specific behaviour of a designer node: copying an edit control's settings
 * into a property dictionary, deciding which properties the designer shows for the current control
 * type, and checking whether property values are acceptable. Most visibility checks use the node's
 * own ControlType, while the InputType and Suggest checks and the validation checks read the
 * control type from the property bag being edited. IsValid calls IsVisibleProperty for the
 * data-provider item properties, so the two switches must list the same names. An unrecognised
 * property name in either method throws WebPanelDesignerException.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		/// <summary>
		/// Uses Dictionary.Add, so the dictionary must not already hold any of these keys or an
		/// ArgumentException is thrown. Enum values are stored as ints.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			// The data provider's name, resolved through Instance.Model, is stored rather than the
			// reference, and only when the values are based on a data provider.
			if ((ItemValues != null && ItemValues.BasedOn == BasedOnType.DataProvider))
			{
				properties.Add("ControlItemValues", KBObject.Get(Instance.Model, ItemValues.DataProvider).Name);
			}
			if ((ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.DataProvider))
			{
				properties.Add("ControlItemDescription", KBObject.Get(Instance.Model, ItemDescriptions.DataProvider).Name);
			}
			// Conditions that are empty or only whitespace are skipped, but the stored text is the
			// untrimmed string.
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

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return (ControlType == LanviRaControlType_Enum.CheckBox);
				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					// Suggestion-related properties show for an Edit control only while
					// suggestions are on, but always for a FilterCombo.
					if (ControlType == LanviRaControlType_Enum.Edit && Suggest != Suggest_Enum.No)
					{
						return true;
					}
					return (ControlType == LanviRaControlType_Enum.FilterCombo);
				case "StepperMinValue":
				case "StepperMaxValue":
				case "StepperStep":
					return (ControlType == LanviRaControlType_Enum.StepperControl);
				case "InputType":
				case "Suggest":
					// Reads the bag rather than the node, so a control type just changed in the
					// bag is already reflected.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "RadioDirection":
					return (ControlType == LanviRaControlType_Enum.RadioButton);
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return (ControlType == LanviRaControlType_Enum.Switch);
				case "Values":
					return (ControlType == LanviRaControlType_Enum.Combo
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton);
				case "EmptyItem":
					return (ControlType == LanviRaControlType_Enum.DynamicCombo
						|| ControlType == LanviRaControlType_Enum.DynamicListBox
						|| ControlType == LanviRaControlType_Enum.Combo
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton
						|| ControlType == LanviRaControlType_Enum.MultipleSelection
						|| ControlType == LanviRaControlType_Enum.ListWithFilter);
				// Hidden whenever EmptyItem is off. Otherwise it uses the same control types as
				// EmptyItem.
				case "EmptyItemText":
					if (!EmptyItem)
					{
						return false;
					}
					return (ControlType == LanviRaControlType_Enum.DynamicCombo
						|| ControlType == LanviRaControlType_Enum.DynamicListBox
						|| ControlType == LanviRaControlType_Enum.Combo
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton
						|| ControlType == LanviRaControlType_Enum.MultipleSelection
						|| ControlType == LanviRaControlType_Enum.ListWithFilter);
				case "DataProviderItemDescriptions":
				case "DataProviderItemTrailingText":
				case "DataProviderItemImages":
				case "DataProviderItemValues":
				case "DataProviderItemDetails":
					return ((ControlType == LanviRaControlType_Enum.DynamicCombo || ControlType == LanviRaControlType_Enum.DynamicListBox)
						&& DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider);
				// Any property declared visibility-dependent must have a case here, or showing it
				// throws.
				default:
					throw new WebPanelDesignerException(string.Format(ControlInfoNodeResources.UnknownVisibleProperty, propertyName, Name));
			}
		}

		/// <summary>
		/// Returns true when the value is acceptable. Controls that do not use a property accept
		/// any value for it.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "ItemDescriptions":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
						{
							// For example, an Edit control with InputType Descriptions rejects a
							// null value, while any other input type accepts null.
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions || value != null;
						}
						if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
						{
							// Dynamic lists need explicit items only when their data does not come
							// from a data provider.
							return DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider || value != null;
						}
						return true;
					}
				case "ItemValues":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
						{
							// Turning suggestions on makes item values mandatory, whatever the
							// input type.
							if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No)
							{
								return value != null;
							}
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions || value != null;
						}
						if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
						{
							return DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider || value != null;
						}
						return true;
					}
				case "CheckedValue":
				case "UncheckValue":
					{
						if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
						{
							return true;
						}
						// A non-string value fails, because the "as" cast gives null.
						return !string.IsNullOrEmpty(value as string);
					}
				case "DataProviderItemDescriptions":
				case "DataProviderItemTrailingText":
				case "DataProviderItemImages":
				case "DataProviderItemValues":
				case "DataProviderItemDetails":
					{
						// Hidden properties always pass, so stale values on other control types do
						// not block validation.
						if (!IsVisibleProperty(propertyName, propertyBag))
						{
							return true;
						}
						if (DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider || value == null)
						{
							return true;
						}
						// A set value must be an item of the SDT behind the bag's DataProvider
						// reference.
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}
			}
			// Each case above returns, so only names with no case reach this throw.
			throw new WebPanelDesignerException(string.Format(ControlInfoNodeResources.UnknownValidatedProperty, propertyName));
		}
	}
}
