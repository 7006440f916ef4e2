/*
 * Exports the node's control settings into a property dictionary, decides which control properties
 * the designer shows, and checks values before they are assigned to the node. Visibility and
 * validity both depend mainly on the control type, which some checks read from the incoming
 * property bag and others from the node's own current fields. For the data-provider item
 * properties, IsValid asks IsVisibleProperty first, so both switches must list those names in
 * step. Both methods throw WebPanelDesignerException for any property name their switch does not
 * list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		/// <summary>
		/// Allow edit properties.
		/// </summary>
		/// <param name="properties">Dictionary with parent node properties to add or update (depends on the case).
		/// You must instantiate this parameter.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// Enums are stored as their int values. Dictionary.Add throws if a key already exists,
			// so the caller must pass a dictionary that does not yet hold any of these keys.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			// Item values are written only when they are based on a property; otherwise the key is
			// left out. They are resolved against the model of the designer object that owns this
			// node and then joined into a single value.
			if (ItemValues != null && GetBasedOn(ItemValues) == BasedOnType.PROPERTY)
			{
				properties.Add(
					"ControlItemValues",
					JoinItems(ResolveItems(GetModel(GetDesignerObject(this)), GetItemsValue(ItemValues))));
			}

			// Same rule as for item values, but stored under the key "ControlItemDescription".
			if (ItemDescriptions != null && GetBasedOn(ItemDescriptions) == BasedOnType.PROPERTY)
			{
				properties.Add(
					"ControlItemDescription",
					JoinItems(ResolveItems(GetModel(GetDesignerObject(this)), GetItemsValue(ItemDescriptions))));
			}

			// A null or whitespace-only condition is skipped. The trimmed text is used only for
			// this test, so " x " is stored untrimmed as " x ".
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.ToString().Trim()))
			{
				properties.Add("ControlWhere", Conditions.ToString());
			}

			// Only null is filtered here, so an empty text can still be stored.
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.ToString());
			}

			// These keys are always added, even when IsVisibleProperty would hide them for the
			// current control type.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Indicates if a property should be visible depending on the value of other properties.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="propertyBag">Property container for the properties of the current instance.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
				{
					// Reads the pending control type from the bag, so Suggest and InputType appear
					// as soon as the bag holds Edit.
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit;
				}

				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
				{
					// For example, an Edit with Suggest None hides these options, while a grid
					// dynamic filter input shows them whatever Suggest holds.
					return (ControlType == LanviRaControlType_Enum.Edit && Suggest != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)
						   || (int)ControlType == (int)LanviRaControlType_Enum.GridDynamicFilterInput;
				}

				// A static value list applies only to combo boxes, list boxes and radio buttons.
				case "Values":
				{
					return ControlType == LanviRaControlType_Enum.ComboBox
						   || ControlType == LanviRaControlType_Enum.ListBox
						   || ControlType == LanviRaControlType_Enum.RadioButton;
				}

				case "CheckedValue":
				case "UncheckValue":
				{
					return ControlType == LanviRaControlType_Enum.CheckBox;
				}

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
				{
					return ControlType == LanviRaControlType_Enum.Switch;
				}

				case "ControlTitle":
				{
					return ControlType == LanviRaControlType_Enum.CheckBox;
				}

				case "StepperStep":
				{
					return ControlType == LanviRaControlType_Enum.Stepper;
				}

				case "StepperMinValue":
				case "StepperMaxValue":
				{
					return ControlType == LanviRaControlType_Enum.Stepper;
				}

				case "RadioDirection":
				{
					return ControlType == LanviRaControlType_Enum.RadioButton;
				}

				case "EmptyItem":
				{
					// The empty-item option covers the static and dynamic list controls, the grid
					// dynamic filter data control and the data provider user control.
					return ControlType == LanviRaControlType_Enum.DynamicComboBox
						   || ControlType == LanviRaControlType_Enum.DynamicListBox
						   || ControlType == LanviRaControlType_Enum.ComboBox
						   || ControlType == LanviRaControlType_Enum.ListBox
						   || ControlType == LanviRaControlType_Enum.RadioButton
						   || (int)ControlType == (int)LanviRaControlType_Enum.GridDynamicFilterData
						   || (int)ControlType == (int)LanviRaControlType_Enum.DataProviderUserControl;
				}

				case "EmptyItemText":
				{
					// The text is shown only while EmptyItem is on, for the same control types as
					// EmptyItem itself.
					return EmptyItem
						   && (ControlType == LanviRaControlType_Enum.DynamicComboBox
							  || ControlType == LanviRaControlType_Enum.DynamicListBox
							  || ControlType == LanviRaControlType_Enum.ComboBox
							  || ControlType == LanviRaControlType_Enum.ListBox
							  || ControlType == LanviRaControlType_Enum.RadioButton
							  || (int)ControlType == (int)LanviRaControlType_Enum.GridDynamicFilterData
							  || (int)ControlType == (int)LanviRaControlType_Enum.DataProviderUserControl);
				}

				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProviderItemDetails":
				case "DataProviderItemImages":
				case "DataProviderItemTrailingText":
				{
					// Both conditions are needed: a dynamic combo or list box whose items come
					// from a data provider.
					return (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox)
						   && DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;
				}

				default:
				{
					// Unknown names throw rather than defaulting to visible, so every property
					// that uses this check must have a case here.
					throw new WebPanelDesignerException(String.Format(Messages.PropertyNotSupported, propertyName, Name));
				}
			}
		}


		/// <summary>
		/// Checks if a given property value is valid according to the other property values.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="propertyBag">Property container for the properties of the current instance.</param>
		/// <param name="value">Value of the property, which is about to be associated to the instance of the design from outside this node.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "ItemDescriptions":
				{
					Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					if (controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
					{
						// For an Edit control with the Descriptions input type, descriptions must
						// be non-null. Any other input type accepts any value, null included.
						return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions
							   ? value != null
							   : true;
					}

					if (controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox
						|| controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
					{
						// The control type comes from the bag, but DataSourceFrom is the node's
						// current field. A data provider source accepts null; any other source
						// requires a value.
						return DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider
							   ? true
							   : value != null;
					}

					return true;
				}

				case "ItemValues":
				{
					Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					if (controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
					{
						// The || binds before ?:, so a value is required when suggest is on or the
						// input type is Descriptions. For example, Suggest None with InputType
						// Descriptions rejects null.
						return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None
							   || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions
							   ? value != null
							   : true;
					}

					if (controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox
						|| controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
					{
						return DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider
							   ? true
							   : value != null;
					}

					return true;
				}

				// Data provider parameters.
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProviderItemDetails":
				case "DataProviderItemImages":
				case "DataProviderItemTrailingText":
				{
					// No check is made when the property is hidden, the source is not a data
					// provider, or the value is null. Otherwise the value must name an item of the
					// data provider's SDT, resolved from the bag's DataProvider reference.
					if (!IsVisibleProperty(propertyName, propertyBag)
						|| DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider
						|| value == null)
					{
						return true;
					}

					return SDTDataProviderContainsItem(
						KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
						value,
						false
					);
				}

				case "CheckedValue":
				case "UncheckValue":
				{
					Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					// For a check box, the value must be a non-empty string. A value of any other
					// type becomes null through "as" and is rejected. Other control types accept
					// anything.
					return controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox ? !String.IsNullOrEmpty(value as string) : true;
				}

				default:
				{
					// Unlike IsVisibleProperty, this message is formatted with the property name
					// only.
					throw new WebPanelDesignerException(String.Format(Messages.PropertyNotSupported, propertyName));
				}
			}
		}
	}
}
