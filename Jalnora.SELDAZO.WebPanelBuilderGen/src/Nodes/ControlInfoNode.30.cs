/*
 * Holds the control settings for one form element whose parent node is an attribute or a variable,
 * and turns them into generator input. Each property is read from and written to the node's
 * property bag under a string key equal to its name. The resolver attributes on the properties
 * send visibility, validity and default questions to IsVisibleProperty, IsValid and
 * GetDefaultValue, which read the related values from the IPropertyBag they are given.
 * GetControlInfoProperties picks a builder by ControlType, and each builder fills a flat
 * dictionary with the keys for that kind of control. InternalValidateData checks the data-provider
 * setup, and GetVariables can yield one variable typed on the data provider's output SDT.
 */
using System.Collections.Generic;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using System;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The key "DataProviderSdtItem" declared here is the same string GetVariables gives to the
	/// FormVariable it yields, so the two must be renamed together.
	/// </summary>
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.InternalExternalUse, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// The default is written with ATT.ControlType_Enum while the property type is
		/// LanviRaControlType_Enum. IsVisibleProperty reads this same bag entry as
		/// ATT.ControlType_Enum in most cases and as LanviRaControlType_Enum only for the switch
		/// properties.
		/// </summary>
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			// The string key must equal the property name, because the resolver attributes and the
			// switch cases in IsVisibleProperty, IsValid and GetDefaultValue refer to properties
			// by these names.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// The resolver argument lists the properties whose changes affect this one, separated by
		/// colons. The visibility test itself is the matching case in IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(ATT.Suggest_Enum.NoSuggest)]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Visible only for dynamic combo and list boxes whose DataSourceFrom is DataProvider; see
		/// the shared case in IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from the "ItemValues" case of GetDefaultValue, which takes the parent
		/// variable's based-on attribute when there is one. Whether it is required is decided by
		/// the "ItemValues" case of IsValid.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the chosen data provider's output SDT. IsValid checks that
		/// the name exists in the SDT root. GetDefaultValue proposes the first leaf item whose type
		/// equals the parent node's data type.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// GetDefaultValue proposes the first leaf item of type CHARACTER. InternalValidateData
		/// then requires the chosen item to be CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written as "MaxItems", and only by the Edit builder. That builder writes it whether or
		/// not Suggest is enabled.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The dynamic combo and list builders always write this text. The static combo, list and
		/// radio builders write it only when EmptyItem is true.
		/// </summary>
		[DefaultValue("GX_EmptyItemText")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Unlike the checkbox values, the switch values are not written as flat keys.
		/// SetSwitchControlInfo wraps them in a WebUserControlProperties fragment.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// IsValid requires a non-empty string only while ControlType is CheckBox. For any other
		/// control type it accepts any value.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Calls exactly one builder, chosen by ControlType; a control type with no case here adds
		/// nothing. The builders use Dictionary.Add, so the caller must pass a dictionary that does
		/// not already hold these keys, or Add throws ArgumentException. Passing by ref only lets a
		/// builder replace the dictionary, and none of them does, so every write lands in the
		/// caller's instance.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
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
		/// This is the only builder that writes ControlType as the string "Switch"; all the others
		/// write the enum's integer value. The StringBuilder is created only when the first
		/// non-empty value appears, so WebUserControlProperties is added only when at least one of
		/// the two values is set.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder stringBuilder = null;

			properties.Add("ControlType", "Switch");

			if (!string.IsNullOrEmpty(SwitchCheckedValue))
			{
				if (stringBuilder == null)
				{
					stringBuilder = new StringBuilder();
				}

				// The output key is "CheckedValue", taken from SwitchCheckedValue. The text comes
				// from Helpers.GetPropertyObjectString, and its format is defined there.
				stringBuilder.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
			}

			if (!string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				if (stringBuilder == null)
				{
					stringBuilder = new StringBuilder();
				}

				// The value of SwitchUncheckedValue is written under the key "UncheckedValue".
				stringBuilder.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
			}

			if (stringBuilder != null)
			{
				// The wrapper is added after both appends, so it surrounds whatever was appended
				// exactly once. With only a checked value set, the result is "<Properties>", then
				// the checked entry, then "</Properties>".
				stringBuilder.Insert(0, "<Properties>");
				stringBuilder.Append("</Properties>");

				properties.Add("WebUserControlProperties", stringBuilder.ToString());
			}
		}

		/// <summary>
		/// A static list box writes its fixed item list instead of a data source. AddEmptyItem is
		/// always written, while EmptyItemText is written only when EmptyItem is true.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if(EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			properties.Add("NotifyContextChange", NotifyContextChange); 

			if (Values != null)
			{
				// TypeDescriptor.GetConverter returns the converter registered for the runtime
				// type of Values, and ConvertToString turns the whole item list into one string
				// for ControlValues.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Builds the dynamic list box entries. The source is named as a string, and the item
		/// columns come either from attributes or from data-provider field names. A DataSourceFrom
		/// value other than Attributes or DataProvider adds no DataSourceFrom key.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if(DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if(DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if(Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			// Only references based on an attribute produce an entry. The object is looked up by
			// key in the form's model, and its Name is what gets written.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			// The condition text is written only when it is non-blank after trimming, but the
			// untrimmed Data is what gets stored.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			// This is a null check rather than an empty check, so an empty field name is still
			// written.
			if(DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}

			if(DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			// These settings are written whether or not the suggest and empty-item options are
			// shown in the designer. For example, EmptyItemText is written even when EmptyItem is
			// false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange); 
		}

		/// <summary>
		/// Writes the same keys as the dynamic list box with two differences. Conditions.Data is
		/// written whenever Conditions is non-null, even when it is blank. There is no
		/// CaseSensitive entry.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if(DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if(DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if(Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			if(ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if(ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if(DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}

			if(DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			if(Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if(InstantiatedAttributes != null)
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
		/// Writes the same keys as the static list box, with the same rule that EmptyItemText is
		/// written only when EmptyItem is true.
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
		/// ControlTitle is written only when it is non-null. The check and uncheck values are
		/// always written, even when null, because IsValid is where non-empty values are required.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}

			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange); 
		}

		/// <summary>
		/// RadioDirection is written as its integer value under ControlDirection. The empty-item
		/// handling matches the static combo and list builders.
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

			if(EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Suggest is written as an integer under "EditAutocomplete". The suggest-related keys
		/// after it, such as FilterOperator, MaxItems and CaseSensitive, are written even when
		/// Suggest is NoSuggest.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if(ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if(ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			// This uses the same blank-after-trim rule as the dynamic list box, so a condition
			// made only of spaces is dropped.
			if(Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if(InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Answers the visibility question for each property that carries a visible resolver, using
		/// the current values in propertyBag. A name with no case falls through to the throw at the
		/// end, so adding a visible resolver to a property also requires a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum datasourceFrom;

			switch (propertyName)
			{
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;

				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

				// The suggest-only options need both an Edit control and Suggest other than
				// NoSuggest. For example, Edit with NoSuggest hides them, and any non-Edit control
				// hides them before Suggest is read.
				case "CaseSensitive":
				case "SuggestMaxItems":
				case "FilterOperator":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
					{
						return false;
					}

					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest;

				// Dynamic combo and list boxes always show the sort option. An Edit shows it only
				// with suggest enabled, and every other control type hides it.
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox) || (controlType == ATT.ControlType_Enum.DynamicListBox))
					{
						return true;
					}

					if (controlType != ATT.ControlType_Enum.Edit)
					{
						return false;
					}

					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest;

				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (controlType == ATT.ControlType_Enum.ComboBox) ||
						(controlType == ATT.ControlType_Enum.ListBox) ||
						(controlType == ATT.ControlType_Enum.RadioButton);

				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (controlType == ATT.ControlType_Enum.DynamicComboBox) ||
						(controlType == ATT.ControlType_Enum.DynamicListBox) ||
						(controlType == ATT.ControlType_Enum.ComboBox) ||
						(controlType == ATT.ControlType_Enum.ListBox) ||
						(controlType == ATT.ControlType_Enum.RadioButton);

				// The EmptyItem flag is tested first, so with EmptyItem false the text is hidden
				// for every control type. With EmptyItem true, it shows for the same five control
				// types as EmptyItem.
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
					{
						return false;
					}

					return (controlType == ATT.ControlType_Enum.DynamicComboBox) ||
						(controlType == ATT.ControlType_Enum.DynamicListBox) ||
						(controlType == ATT.ControlType_Enum.ComboBox) ||
						(controlType == ATT.ControlType_Enum.ListBox) ||
						(controlType == ATT.ControlType_Enum.RadioButton);

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (controlType == ATT.ControlType_Enum.DynamicComboBox) || (controlType == ATT.ControlType_Enum.DynamicListBox);

				// The data-provider group needs both a dynamic combo or list box and
				// DataSourceFrom set to DataProvider. A dynamic combo box whose data comes from
				// attributes hides all four properties.
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if ((controlType != ATT.ControlType_Enum.DynamicComboBox) && (controlType != ATT.ControlType_Enum.DynamicListBox))
					{
						return false;
					}

					return datasourceFrom == ATT.DataSourceFrom_Enum.DataProvider;

				// For an Edit, the value attribute shows when suggest is on or InputType is
				// Descriptions. For a dynamic combo or list box, it shows when the data does not
				// come from a data provider. For example, a DynamicListBox with DataSourceFrom
				// DataProvider returns false and shows DataProviderItemValues instead.
				case "ItemValues":
					datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest) ||
							(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}

					if ((controlType != ATT.ControlType_Enum.DynamicComboBox) && (controlType != ATT.ControlType_Enum.DynamicListBox))
					{
						return false;
					}

					return datasourceFrom != ATT.DataSourceFrom_Enum.DataProvider;

				// For an Edit, only InputType Descriptions shows the description attribute.
				// Suggest alone does not, which is the difference from the ItemValues case.
				case "ItemDescriptions":
					datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}

					if ((controlType != ATT.ControlType_Enum.DynamicComboBox) && (controlType != ATT.ControlType_Enum.DynamicListBox))
					{
						return false;
					}

					return datasourceFrom != ATT.DataSourceFrom_Enum.DataProvider;

				// In this case, the DataSourceFrom, Suggest and InputType tests read this node's
				// own properties rather than propertyBag. Only ControlType is taken from the bag.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (((controlType == ATT.ControlType_Enum.DynamicComboBox) || (controlType == ATT.ControlType_Enum.DynamicListBox)) &&
						(DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes))
					{
						return true;
					}

					if (controlType != ATT.ControlType_Enum.Edit)
					{
						return false;
					}

					return (Suggest != ATT.Suggest_Enum.NoSuggest) || (InputType == ATT.InputType_Enum.Descriptions);
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns true whenever the property does not apply to the current setup, so only
		/// applicable properties can fail. Any name without a case throws, and each property with a
		/// valid resolver has one here.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum datasourceFrom;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox)
					{
						return true;
					}

					return !string.IsNullOrEmpty(value as string);

				// For an Edit with suggest on, a null value is invalid. For an Edit with suggest
				// off, a value is required only when InputType is Descriptions; for example,
				// NoSuggest with InputType Values accepts null. Dynamic controls need a value
				// unless their data comes from a data provider.
				case "ItemValues":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest)
							{
								return value != null;
							}

							return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions) || (value != null);
						}

						if ((controlType != ATT.ControlType_Enum.DynamicComboBox) && (controlType != ATT.ControlType_Enum.DynamicListBox))
						{
							return true;
						}

						return (datasourceFrom == ATT.DataSourceFrom_Enum.DataProvider) || (value != null);
					}

				case "ItemDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

						if (controlType == ATT.ControlType_Enum.Edit)
						{
							return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions) || (value != null);
						}

						if ((controlType != ATT.ControlType_Enum.DynamicComboBox) && (controlType != ATT.ControlType_Enum.DynamicListBox))
						{
							return true;
						}

						return (datasourceFrom == ATT.DataSourceFrom_Enum.DataProvider) || (value != null);
					}

				// A value that is unset or not applicable passes. Otherwise the name must exist in
				// the root of the data provider's output SDT, and a missing data-provider
				// reference also passes because the helper returns true for null.
				case "DataProviderItemValues":
					datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if ((datasourceFrom != ATT.DataSourceFrom_Enum.DataProvider) || (value == null))
					{
						return true;
					}

					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
					datasourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if ((datasourceFrom != ATT.DataSourceFrom_Enum.DataProvider) || (value == null))
					{
						return true;
					}

					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Checks the whole node and reports each problem to output with this node's position. The
		/// Switch check runs first and keeps its result through the early returns. Some later
		/// failures return at once, while others set retValue to false and continue, so one call
		/// can report both item-value and item-description errors.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool retValue = true;
			DataProvider dataProvider;
			Jalnora.Genexus.Common.Parts.SDT.SDTItem itemDescriptionSDTItem;
			SDT outputSDT;
			string dataProviderItemValue;
			string dataProviderItemDescription;

			// The root element is cast with "as" to WebFormNode, and its generator must be
			// Responsive for a Switch to be allowed.
			if (ControlType == LanviRaControlType_Enum.Switch && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				retValue = false;
			}

			// The data-provider checks run only for a dynamic combo box, a dynamic list box, or an
			// Edit whose InputType is Descriptions. Every other control returns the result of the
			// Switch check.
			if (ControlType != LanviRaControlType_Enum.DynamicComboBox &&
				ControlType != LanviRaControlType_Enum.DynamicListBox &&
				(ControlType != LanviRaControlType_Enum.Edit || InputType != ATT.InputType_Enum.Descriptions))
			{
				return retValue;
			}

			if (DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
			{
				return retValue;
			}

			// Without a data provider none of the later lookups can run, so the method stops here
			// with false.
			if (DataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

			if(outputSDT == null)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			dataProviderItemValue = DataProviderItemValues;

			if (String.IsNullOrEmpty(dataProviderItemValue))
			{
				output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				retValue = false;
			}
			else if (!(((StructureItem<Jalnora.Genexus.Common.Parts.SDT.SDTLevelEntity>) outputSDT.SDTStructure.Root).Items.FirstOrDefault(
				i => i.Name.Equals(dataProviderItemValue, StringComparison.InvariantCultureIgnoreCase)) is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dataProviderItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				retValue = false;
			}

			dataProviderItemDescription = DataProviderItemDescriptions;

			// A missing or unmatched description field ends validation, because its type is needed
			// for the string-type check that follows.
			if (String.IsNullOrEmpty(dataProviderItemDescription))
			{
				output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			itemDescriptionSDTItem = ((StructureItem<Jalnora.Genexus.Common.Parts.SDT.SDTLevelEntity>) outputSDT.SDTStructure.Root).Items.FirstOrDefault(
				i => i.Name.Equals(dataProviderItemDescription, StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;

			if(itemDescriptionSDTItem == null)
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dataProviderItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// Only the three character types are accepted for descriptions. A NUMERIC or date
			// field, for example, adds an error.
			switch(itemDescriptionSDTItem.Type)
			{
				case eDBType.CHARACTER:
				case eDBType.LONGVARCHAR:
				case eDBType.VARCHAR:
					break;
				default:
					output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dataProviderItemValue), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					retValue = false;
					break;
			}

			return retValue;
		}

		/// <summary>
		/// Returns true when no data provider is given, so a property does not fail before a
		/// provider is chosen. Otherwise it looks up value.ToString() in the root of the provider's
		/// output SDT with GetItem. The output SDT is cast directly, not with "as".
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTLevel outputSDT;

			if (dataProvider == null)
			{
				return true;
			}

			outputSDT = (((SDT) dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model)).SDTStructure.Root);

			return outputSDT.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// A null reference returns null. A reference to an object that is not a DataProvider also
		/// returns null, because of the "as" cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Returns the type source of the parent: the based-on object for a variable, or the
		/// attribute for an attribute node. It returns null when the parent has no such reference,
		/// and throws for any other kind of parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				VariableNode variableNode = (VariableNode)Parent;

				if (variableNode.BasedOn != null)
				{
					return KBObject.Get(FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
				}
			}
			else if (Parent is AttributeNode)
			{
				AttributeNode attributeNode = (AttributeNode)Parent;

				if (attributeNode.Attribute != null)
				{
					return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}

			return null;
		}

		/// <summary>
		/// Every handled name returns true with value set, and the value may be null. An unhandled
		/// name throws, so each property with a default-value resolver needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			eDBType dataType;
			switch (propertyName)
			{
				case "ItemValues":
					// Only a variable parent gives a default. An attribute parent or any other
					// parent gives null.
					VariableNode currentNode = Parent as VariableNode;
					if (currentNode == null)
					{
						value = null;
						return true;
					}

					// The default reuses the variable's based-on key only when the variable is
					// based on an attribute. Any other kind of variable gets null.
					if (currentNode.IsBasedOnAttribute())
					{
						value = new BasedOnReference(currentNode.BasedOn.ObjKey);
					}
					else
					{
						value = null;
					}

					return true;
				// Proposes the first CHARACTER leaf. A VARCHAR or LONGVARCHAR field is not picked,
				// even though InternalValidateData accepts those types.
				case "DataProviderItemDescriptions":
					value = null;
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					if (dataProvider != null)
					{
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					}

					return true;
				case "DataProviderItemValues":
					value = null;
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					if (dataProvider != null)
					{
						// The parent's data type drives the match. For example, a NUMERIC
						// attribute makes the first NUMERIC leaf the proposed item-values field.
						dataType = GetDataType((BaseDesignerNode)Parent);

						value = GetFirstSDTItemByType(dataProvider, dataType);
					}

					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Goes through the output SDT's root items in order and returns the name of the first leaf
		/// whose type equals the requested type exactly, with no matching between related types.
		/// For example, items Id NUMERIC and Name CHARACTER, asked for CHARACTER, give "Name". It
		/// returns null when no item matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem in ((StructureItem<Jalnora.Genexus.Common.Parts.SDT.SDTLevelEntity>)((Jalnora.Genexus.Common.Objects.SDT)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model))).SDTStructure.Root).GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
			{
				if(sdtItem.IsLeafItem && sdtItem.Type == type)
				{
					return (object) sdtItem.Name;
				}
			}

			return null;
		}

		/// <summary>
		/// An attribute node gives its attribute's type. A variable with no BasedOn is treated as
		/// NUMERIC, a variable with one gives its based-on object's type, and any other node
		/// throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((Jalnora.Genexus.Common.Objects.Attribute)((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model)).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode variableNode = (VariableNode)node;
				if (variableNode.BasedOn == null)
				{
					return eDBType.NUMERIC;
				}
				else
				{
					return variableNode.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}

		/// <summary>
		/// An iterator, so nothing here runs until the caller enumerates it. It yields at most one
		/// variable, and only for a dynamic combo or list box under an AdvancedFilters ancestor
		/// whose data comes from a data provider.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode currentControlInfoNode = this;
			bool dataProviderProperties = currentControlInfoNode.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;

			if ((currentControlInfoNode.ControlType == LanviRaControlType_Enum.DynamicComboBox || currentControlInfoNode.ControlType == LanviRaControlType_Enum.DynamicListBox)
				&& currentControlInfoNode.GetParent<AdvancedFilters>() != null
				&& dataProviderProperties)
			{
				// Reaching this line requires DataProvider to be set, because the reference is
				// dereferenced and cast directly.
				var dataProvider = (((DataProvider) (currentControlInfoNode.DataProvider.GetKBObject(currentControlInfoNode.FormDesignerPart.Model))));
				var dataProviderOutputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(currentControlInfoNode.FormDesignerPart.Model) as SDT;
				bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
				Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				// When the provider outputs a collection, the variable is defined on the whole
				// output SDT. Otherwise it is defined on the level named by the root's
				// CollectionItemName.
				if (outputCollection)
				{
					CommonHelpers.DefineVariableOnSDT(variable, dataProviderOutputSDT);
				}
				else
				{
					string sdtName = dataProviderOutputSDT.SDTStructure.Root.CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(variable, dataProviderOutputSDT, sdtName);
				}
				// The "DataProviderSdtItem" key ties this variable to the VariableDef on the
				// class, which supplies its name pattern.
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
