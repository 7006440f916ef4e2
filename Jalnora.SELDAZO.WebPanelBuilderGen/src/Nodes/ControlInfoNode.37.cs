/*
 * Defines the designer node that holds how a parent attribute or variable node is shown as an
 * input control in a web panel design: edit, check box, combo, list box, radio button, switch, and
 * dynamic combo or list box. Every setting lives in the node's property bag under its own property
 * name. The designer asks IsVisibleProperty, IsValid and GetDefaultValue about one property name
 * at a time, and each answer is worked out from the ControlType, Suggest, InputType and
 * DataSourceFrom values. GetControlInfoProperties turns the settings into a name/value dictionary
 * shaped for the chosen control type. InternalValidateData checks data-provider settings against
 * the provider's output SDT, and GetVariables adds a private SDT variable for dynamic controls
 * inside an AdvancedFilters parent that read from a data provider.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;

	using Artech.Architecture.Common.Objects;
	using Artech.Common;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Location;
	using Artech.Common.Properties;
	using Artech.Common.Services;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using LanviRa.Resources;

	/// <summary>
	/// The VariableDef key "DataProviderSdtItem" is the same key that GetVariables passes to
	/// FormVariable. This is how the generated variable gets the private name pattern
	/// DP_SDT_ITEM_{InternalName}.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Node Definition
		#region Node Properties
		/// <summary>
		/// Stored under "ControlType" and typed as LanviRaControlType_Enum. Most resolvers below
		/// read the same stored value as ATT.ControlType_Enum, so the two enums must agree on the
		/// members they share.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ATT.ControlType_Enum.EDIT)]
		[Description("")] 
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			// Each accessor passes its own property name as the key. The resolver switches and the
			// resolver attribute strings look values up by these exact names, so a renamed
			// property must keep its key string in step.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for EDIT controls. Any value other than NONE makes the suggest settings
		/// visible: ItemValues, SortDescriptions, FilterOperator, CaseSensitive and
		/// SuggestMaxItems.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ATT.Suggest_Enum.NONE)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}
		
		/// <summary>
		/// Written by every per-type builder in GetControlInfoProperties except the switch builder.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// On an EDIT control, COMBO makes ItemValues and ItemDescriptions visible and required. It
		/// also brings the control under the data-provider checks in InternalValidateData.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for dynamic combo and dynamic list boxes. ATTRIBUTES shows ItemValues,
		/// ItemDescriptions, Conditions and InstantiatedAttributes. DATAPROVIDER shows the
		/// DataProvider, Parameters and DataProvider item fields instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.ATTRIBUTES)]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Limited to DataProvider objects. Its "OutputSDT" property is resolved in GetVariables,
		/// InternalValidateData, SDTDataProviderContainsItem and GetFirstSDTItemByType.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Its Data is written as "DataProviderParameters" by both dynamic builders when the
		/// reference is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}
		
		/// <summary>
		/// Only references whose BasedOn is Attribute are written out, as the attribute's name.
		/// When the parent changes, GetDefaultValue fills this from a parent variable that is based
		/// on an attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT, not a reference. IsValid
		/// checks that the name exists there. The default is the first leaf field whose type equals
		/// the parent's data type.
		/// </summary>
		[NodePropertyDefinition]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}
		
		/// <summary>
		/// Holds the name of an output SDT field. The default is the first CHARACTER leaf field.
		/// InternalValidateData also demands a CHARACTER, VARCHAR or LONGVARCHAR field.
		/// </summary>
		[NodePropertyDefinition]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. It is visible for dynamic combo and list boxes, or for an edit with
		/// suggest, and is written as "ControlSortDescription".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}
	
		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}
		
		/// <summary>
		/// Default of 5. Only the edit builder writes it, under the key "MaxItems".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Only combo, list box, radio and the two dynamic controls show it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}
		
		/// <summary>
		/// The combo, list box and radio builders write it only when EmptyItem is true. Both
		/// dynamic builders write it every time.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// This pair and SwitchUncheckedValue are only written for Switch, inside the XML built by
		/// SetSwitchControlInfo.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// For a CHECKBOX, IsValid rejects an empty or null value here and in UncheckValue. They
		/// are written as "ControlCheckValue" and "ControlUnCheckValue".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.VERTICAL)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// The edit and dynamic list builders skip a condition that is only whitespace. The dynamic
		/// combo builder writes any non-null condition, even a blank one.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Written as "ControlValues" through its TypeDescriptor converter's string form, for
		/// combo, list box and radio controls.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion Node Properties

		#region Node Properties escondidas
		/// <summary>
		/// Sends the work to one builder for the current ControlType. A value with no case adds
		/// nothing. Dictionary.Add throws ArgumentException on a duplicate key, so the dictionary
		/// passed in must not already hold any key the chosen builder writes, such as
		/// "ControlType".
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch(ControlType)
			{
				case LanviRaControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
				break;

				case LanviRaControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
				break;

				case LanviRaControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
				break;

				case LanviRaControlType_Enum.DynamicComboBox:
					SetDynamicComboBoxControlInfo(ref properties);
				break;

				case LanviRaControlType_Enum.DynamicListBox:
					SetDynamicListBoxControlInfo(ref properties);
				break;

				case LanviRaControlType_Enum.ListBox:
					SetListBoxControlInfo(ref properties);
				break;

				case LanviRaControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
				break;
				case LanviRaControlType_Enum.Switch:
					SetSwitchControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Unlike the other builders, this one writes ControlType as the string "Switch", not as
		/// the enum's integer. It writes neither NotifyContextChange nor Values.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder propertiesBuilder;

			properties.Add("ControlType", "Switch");
			// "WebUserControlProperties" is added only when at least one switch value is set. If
			// only SwitchCheckedValue is set, the wrapper holds one CheckedValue fragment and the
			// unchecked entry is left out.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				propertiesBuilder = new StringBuilder();
				propertiesBuilder.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					propertiesBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					propertiesBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}
				propertiesBuilder.Append("</Properties>");
				properties.Add("WebUserControlProperties", propertiesBuilder.ToString());
			}
		}

		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// Enum properties are written as their integer values, not as names.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Writes the same keys as the dynamic combo builder, plus "CaseSensitive". It also skips a
		/// whitespace-only ControlWhere.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			// If DataSourceFrom is neither ATTRIBUTES nor DATAPROVIDER, the "DataSourceFrom" key
			// is left out.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.ATTRIBUTES)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			// The DataProvider reference object is stored as it is. Most other entries are
			// converted to an int, bool or string first.
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				// The stored object key is turned into the object's name through the designer
				// part's model, so the output holds an attribute name rather than a key.
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (Conditions != null)
			{
				if (!string.IsNullOrEmpty(Conditions.Data.Trim()))
				{
					properties.Add("ControlWhere", Conditions.Data);
				}
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			// These checks are for null only, so an empty string is still written as a field
			// specifier.
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Matches the dynamic list builder except that "CaseSensitive" is not written and
		/// ControlWhere is added whenever Conditions is non-null.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.ATTRIBUTES)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			if (Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes exactly the same keys as the list box builder: type, empty-item settings, context
		/// notification and converted Values.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// ControlTitle is left out only when it is null. The checked and unchecked values are
		/// written even when empty.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (this.ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Along with ControlType and NotifyContextChange, writes ControlValues when Values is
		/// non-null, RadioDirection as an integer "ControlDirection", and the empty-item settings.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Suggest is written under the key "EditAutocomplete". MaxItems, CaseSensitive and
		/// FilterOperator are written every time, whether Suggest is NONE or not.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null)
			{
				if (ItemValues.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				}
			}
			if (this.ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}
			if (Conditions != null)
			{
				if (!string.IsNullOrEmpty(Conditions.Data.Trim()))
				{
					properties.Add("ControlWhere", this.Conditions.Data);
				}
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		#endregion Node Properties escondidas

		#region IVariablesGenerator Members

		/// <summary>
		/// This is an iterator, so nothing runs until the caller enumerates it. It yields at most
		/// one variable, and only for a dynamic combo or list box that has an AdvancedFilters
		/// ancestor and reads from a data provider.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				this.GetParent<AdvancedFilters>() != null &&
				this.DataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER)
			{
				// The DataProvider reference is resolved twice, once to reach the output SDT and
				// once to read the "OutputCollection" flag.
				SDT sdt = this.DataProvider.GetKBObject(this.FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

				bool outputCollection = this.DataProvider.GetKBObject(this.FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection");
				Variable var = new Variable(varPart);
				// When the provider returns a collection, the variable takes the SDT type itself.
				// Otherwise it takes the level named by the root's CollectionItemName, which is
				// the type of one item.
				if (outputCollection)
				{
					CommonHelpers.DefineVariableOnSDT(var, sdt);
				}
				else
				{
					CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdt.SDTStructure.Root.CollectionItemName);
				}
				// The key "DataProviderSdtItem" must match the VariableDef on the class, which
				// supplies the variable's name pattern and private visibility.
				yield return new FormVariable(var, "DataProviderSdtItem");
			}
		}
		#endregion IVariablesGenerator Members


		#endregion Node Definition

		#region BaseDesignerNode

		public override int GetHelpPageId()
		{
			return 20028;
		}

		/// <summary>
		/// Every case but one reads the values from the property bag passed in, so answers follow
		/// values still being edited. The Conditions case reads DataSourceFrom, Suggest and
		/// InputType from the node's own stored values.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CHECKBOX;
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.EDIT;
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Example: a DYNAMICCOMBO with DATAPROVIDER shows DataProvider, Parameters and
					// both DataProvider item fields. The same control with ATTRIBUTES hides them.
					return (controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX) &&
							dataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER;
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// For EDIT, values are shown when suggest is on or the input type is COMBO.
					// Descriptions below need COMBO only, because a suggest edit has no separate
					// description attribute here.
					if (controlType == ATT.ControlType_Enum.EDIT)
					{
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NONE ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.COMBO;
					}
					return (controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX) &&
							dataSourceFrom != ATT.DataSourceFrom_Enum.DATAPROVIDER;
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.EDIT)
					{
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.COMBO;
					}
					return (controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX) &&
							dataSourceFrom != ATT.DataSourceFrom_Enum.DATAPROVIDER;
				// Dynamic controls always show SortDescriptions. An edit shows it only when
				// Suggest is not NONE, and any other control type hides it.
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX)
					{
						return true;
					}
					return controlType == ATT.ControlType_Enum.EDIT && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NONE;
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.EDIT &&
							propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NONE;
				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX;
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DYNAMICCOMBO ||
							controlType == ATT.ControlType_Enum.DYNAMICLISTBOX ||
							controlType == ATT.ControlType_Enum.COMBO ||
							controlType == ATT.ControlType_Enum.LISTBOX ||
							controlType == ATT.ControlType_Enum.RADIO;
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// Both conditions are needed: the control type must support an empty item, and
					// EmptyItem must be true in the bag.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
							(controlType == ATT.ControlType_Enum.DYNAMICCOMBO ||
							controlType == ATT.ControlType_Enum.DYNAMICLISTBOX ||
							controlType == ATT.ControlType_Enum.COMBO ||
							controlType == ATT.ControlType_Enum.LISTBOX ||
							controlType == ATT.ControlType_Enum.RADIO);
				// Switch is read through the LanviRa enum, because the ATT comparisons used
				// for the other cases have no Switch member.
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RADIO;
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// For dynamic controls, only the ATTRIBUTES source shows conditions. An EDIT
					// shows them when suggest is on or the input is COMBO, and every other type
					// hides them.
					if ((controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX) &&
						this.DataSourceFrom == ATT.DataSourceFrom_Enum.ATTRIBUTES)
					{
						return true;
					}
					if (controlType != ATT.ControlType_Enum.EDIT)
					{
						return false;
					}
					return this.Suggest != ATT.Suggest_Enum.NONE || this.InputType == ATT.InputType_Enum.COMBO;
				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.COMBO ||
							controlType == ATT.ControlType_Enum.LISTBOX ||
							controlType == ATT.ControlType_Enum.RADIO;
			}
			// Reached for any property name with no case above, so each property that has a
			// visible resolver needs a matching case.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// The value is the candidate value for the property, while the other settings come from
		/// the bag. Each case returns true when its rule does not apply to the current control type
		/// or source.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.CHECKBOX)
					{
						// A value that is not a string becomes null through "as", so it is treated
						// as empty and rejected.
						return !string.IsNullOrEmpty(value as string);
					}
					return true;
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// The rules mirror IsVisibleProperty: an item property is required, meaning
					// not null, exactly when it is shown.
					if (controlType == ATT.ControlType_Enum.EDIT)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NONE ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.COMBO)
						{
							return value != null;
						}
						return true;
					}
					if ((controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX) &&
						dataSourceFrom != ATT.DataSourceFrom_Enum.DATAPROVIDER)
					{
						return value != null;
					}
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.EDIT)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.COMBO)
						{
							return value != null;
						}
						return true;
					}
					if ((controlType == ATT.ControlType_Enum.DYNAMICCOMBO || controlType == ATT.ControlType_Enum.DYNAMICLISTBOX) &&
						dataSourceFrom != ATT.DataSourceFrom_Enum.DATAPROVIDER)
					{
						return value != null;
					}
					return true;
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A null value passes here. An empty name is left for InternalValidateData to
					// report.
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER && value != null)
					{
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}
					return true;
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER && value != null)
					{
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					}
					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// A Switch must be on a form whose generator is WebUserControl. Data-provider checks apply
		/// to dynamic controls and to edits with COMBO input. A missing provider, missing SDT, or a
		/// bad description field returns false at once. A bad value field sets the result to false
		/// but keeps going, so both field errors can be reported in one pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			SDTItem item;

			bool ret = true;
			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// The root element is cast with "as" and used straight away, so this check expects
				// the root to be a WebFormNode.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebUserControl)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error,
						new FormDesignerPosition(this)));
					ret = false;
				}
			}
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				ControlType == LanviRaControlType_Enum.DynamicListBox ||
				(ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.COMBO))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DATAPROVIDER)
				{
					if (this.DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error,
						new FormDesignerPosition(this)));
						return false;
					}
					// From here on, the resolved object is used as a DataProvider with no null
					// check.
					DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
					SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
					if (sdt == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error,
						new FormDesignerPosition(this)));
						return false;
					}

					// Field names are matched against the SDT root's items with
					// InvariantCultureIgnoreCase, so "code" finds "Code". The match must also be
					// an SDTItem.
					string dataProviderItemValues = DataProviderItemValues;
					if (string.IsNullOrEmpty(dataProviderItemValues))
					{
						output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
						new FormDesignerPosition(this)));
						ret = false;
					}
					else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(
												delegate(IStructureItem i)
												{
													return i.Name.Equals(dataProviderItemValues, StringComparison.InvariantCultureIgnoreCase);
												}
									) is SDTItem))
					{
						output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dataProviderItemValues, dataProvider.Name), MessageLevel.Error,
						new FormDesignerPosition(this)));
						ret = false;
					}

					string dataProviderItemDescriptions = DataProviderItemDescriptions;
					if (string.IsNullOrEmpty(dataProviderItemDescriptions))
					{
						output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
						new FormDesignerPosition(this)));
						return false;
					}
					item = sdt.SDTStructure.Root.Items.FirstOrDefault(
												delegate(IStructureItem i)
												{
													return i.Name.Equals(dataProviderItemDescriptions, StringComparison.InvariantCultureIgnoreCase);
												}
									) as SDTItem;
					if (item == null)
					{
						output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dataProviderItemDescriptions, dataProvider.Name), MessageLevel.Error,
						new FormDesignerPosition(this)));
						return false;
					}
					// Only CHARACTER, VARCHAR and LONGVARCHAR fields pass. A NUMERIC description
					// field, for example, is reported as an error.
					if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dataProviderItemDescriptions), MessageLevel.Error,
						new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns true when the provider is null or its output SDT cannot be found, so IsValid
		/// does not flag a field name it cannot check. In every other case the result depends only
		/// on whether the root finds an item by the value's string form.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}

			KBObjectReference outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			SDT sdt = outputSdt == null ? null : outputSdt.GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (sdt == null)
			{
				return true;
			}
			SDTItem item = sdt.SDTStructure.Root.GetItem(value.ToString());
			return (item != null);
		}

		/// <summary>
		/// Returns null for a null reference, and also when the referenced object is not a
		/// DataProvider, because of the "as" cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// For a variable parent, returns the object it is based on, or null if it has none. For an
		/// attribute parent, returns that attribute, or null if it is unset. Any other parent
		/// throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					return KBObject.Get(FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				
				return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				}
				return null;
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Each handled name returns true even when the value it produces is null. Example: with an
		/// attribute parent of type NUMERIC and SDT leaves Name (CHARACTER) and Id (NUMERIC), the
		/// defaults are "Name" for descriptions and "Id" for values.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			switch (propertyName)
			{
				case "DataProviderItemDescriptions":
					dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					return true;
				case "DataProviderItemValues":
					dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
					return true;
				case "ItemValues":
					// Only a variable parent that is based on an attribute gives a default, a
					// reference to the same object key. Every other case clears the value to null.
					if ((this.Parent is VariableNode))
					{
						VariableNode vNode = this.Parent as VariableNode;
						if (vNode.IsBasedOnAttribute())
						{
							value = new BasedOnReference(vNode.BasedOn.ObjKey);
							return true;
						}
					}
					value = null;
					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion BaseDesignerNode

		/// <summary>
		/// Returns the first leaf field, in the order GetItems yields them, whose type equals the
		/// requested type exactly. A VARCHAR field therefore does not match a CHARACTER request.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			// An unset or unresolvable OutputSDT yields null. Only the caller checks that the
			// provider itself is non-null.
			KBObjectReference outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			SDT sdt = outputSdt == null ? null : outputSdt.GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (sdt == null)
			{
				return null;
			}
			foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem)
				{
					if (item.Type == type)
					{
						return item.Name;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An attribute parent gives its attribute's type. A variable gives its BasedOn object's
		/// type, or NUMERIC when it is based on nothing. Any other node throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if ((node is AttributeNode))
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if ((node is VariableNode))
			{
				VariableNode vNode = node as VariableNode;
				if (vNode.BasedOn != null)
				{
					return vNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				}
				return Jalnora.Genexus.Common.eDBType.NUMERIC;
			}
			throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
	}
}
