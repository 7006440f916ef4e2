/*
 * Describes how one form control on a web panel designer node is set up, shown, checked and
 * output. The node keeps the control's settings in its property bag. GetControlInfoProperties
 * picks one Set…ControlInfo method by ControlType, and that method flattens the settings into a
 * name/value dictionary. IsVisibleProperty, IsValid and GetDefaultValue answer per property name
 * and read sibling settings through the passed property bag, so each rule depends on ControlType,
 * Suggest, InputType and DataSourceFrom. InternalValidateData reports node-level errors after
 * resolving the chosen data provider and its output SDT through the form's model. GetVariables may
 * add one hidden SDT variable, and the parent variable or attribute node supplies the control's
 * data type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDTGeneratorPackage;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef attribute declares a hidden variable keyed "DataProviderSdtItem" with the
	/// name pattern shown. GetVariables yields a FormVariable under that same key, so the two
	/// strings have to match.
	/// </summary>
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Hidden, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// Every property below keeps its value in the node's property bag under a string key equal
		/// to its own name. The visibility, validity and default resolvers look values up by that
		/// key, so renaming a property also means changing the key strings in IsVisibleProperty,
		/// IsValid and GetDefaultValue. ControlType is the main switch: GetControlInfoProperties
		/// branches on it, and most other properties are shown only for some of its values.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[Description("")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only when ControlType is Edit. Any value other than NO turns on the suggest
		/// options (SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems) and makes
		/// ItemValues visible and required.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(ATT.Suggest_Enum.NO)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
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

		/// <summary>
		/// Shown only for Edit. InputType Descriptions makes ItemDescriptions visible and required,
		/// and InternalValidateData also counts it when deciding whether to run the data provider
		/// checks.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox and DynamicListBox. Choosing DataProvider replaces
		/// ItemValues/ItemDescriptions with DataProvider, Parameters and the DataProviderItem*
		/// fields. It also triggers the data provider checks in InternalValidateData and the hidden
		/// variable in GetVariables.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Shown only when DataSourceFrom is DataProvider and the control is a dynamic combo or
		/// list box. Left null, InternalValidateData reports an error. GetDefaultValue and IsValid
		/// treat null as "nothing to check yet" and return null or true.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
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
		/// Holds a reference that is written out only when it is based on an attribute; the
		/// attribute's name then becomes ControlItemValues. GetDefaultValue copies the parent
		/// variable's based-on attribute here.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT. The default is the first
		/// leaf item whose type equals the parent's data type. IsValid and InternalValidateData
		/// both check that an item with this name exists.
		/// </summary>
		[Category("Control Info")]
		[Description("ItemValues")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Holds the name of an output SDT item. The default is the first CHARACTER leaf item.
		/// InternalValidateData also requires the named item to be CHARACTER, VARCHAR or
		/// LONGVARCHAR.
		/// </summary>
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Shown and written only for Edit with suggest on. SetEditControlInfo outputs it as
		/// MaxItems.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Shown only when EmptyItem is true. The plain combo box, list box and radio button
		/// writers output it only in that case, but both dynamic writers always add it.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[DefaultValue("GX_EmptyItemText")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// The Switch* values are separate from CheckedValue/UncheckValue. They are shown only for
		/// Switch and are packed into an XML fragment by SetSwitchControlInfo.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}


		/// <summary>
		/// Shown for CheckBox only. IsValid rejects a null or empty value while ControlType is
		/// CheckBox.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Shown for dynamic combo/list boxes with an Attributes source, and for Edit with suggest
		/// on or Descriptions input. Its Data text is written as ControlWhere.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Adds the entries for the current ControlType to the caller's dictionary. Dictionary.Add
		/// throws on a key that already exists, so the dictionary must not already hold keys such
		/// as ControlType or NotifyContextChange. A ControlType not listed in the switch adds
		/// nothing.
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
		/// Unlike the other writers, this one stores the text "Switch" as ControlType instead of
		/// the enum's integer value. No other entries are added.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// WebUserControlProperties is added only if at least one switch value is set. For
			// example, CheckedValue "S" with an empty unchecked value gives "<Properties>", then
			// the CheckedValue fragment, then "</Properties>".
			if (!string.IsNullOrEmpty(SwitchCheckedValue) ||
				!string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder wucProperties = new StringBuilder();
				wucProperties.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					wucProperties.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}

				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					wucProperties.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}
				wucProperties.Append("</Properties>");
				properties.Add("WebUserControlProperties", wucProperties.ToString());
			}
		}

		/// <summary>
		/// Writes the static item list. AddEmptyItem is always written, and EmptyItemText only when
		/// EmptyItem is true.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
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
				// The Values object is turned into text by its registered TypeDescriptor
				// converter, which is the form stored under ControlValues.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// The list box and combo box writers differ in a few ways. This one skips ControlWhere
		/// when the condition text is blank after trimming, and it adds CaseSensitive, which the
		/// combo box writer does not.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			// Only the two known source values are written. Any other DataSourceFrom value adds no
			// DataSourceFrom key.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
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

			if (ItemValues != null)
			{
				// Only attribute-based references are written. The key is looked up in the form's
				// model and its name is stored, so a reference based on anything else adds no
				// ControlItemValues.
				if (ItemValues.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				}
			}

			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}

			// Trimming means a condition made only of whitespace adds no ControlWhere entry.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			// The data provider field names are written whenever they are non-null, even when
			// DataSourceFrom is Attributes.
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}

			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			// These entries are written every time, whatever the data source. EmptyItemText goes
			// out even when EmptyItem is false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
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

			if (ItemValues != null)
			{
				if (ItemValues.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				}
			}

			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}

			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}

			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			// Unlike the list box writer, this one adds ControlWhere whenever Conditions is
			// non-null, even when its text is blank.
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
		/// ControlCheckValue and ControlUnCheckValue are added even when null. IsValid is what
		/// requires them for a CheckBox.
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

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}

			// RadioDirection and the other enums are stored as their integer values, not their
			// names.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Suggest is written under the key EditAutocomplete as its integer value. The
		/// suggest-related settings are added even when Suggest is NO.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if(ItemValues != null)
			{
				if (ItemValues.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				}
			}

			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}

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



		#endregion

		#region IIsVisiblePropertyMethods

		/// <summary>
		/// Answers whether the designer should show a property. Every value is read from
		/// propertyBag, which holds the values being edited, except where noted. A name not listed
		/// here throws, so any property that declares a visible resolver needs a case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBox || 
						propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBox;

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.CheckBox;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
				case "DataProvider":
					// All four data provider properties appear only when both conditions hold. For
					// example, a DynamicComboBox with an Attributes source hides them and shows
					// ItemValues/ItemDescriptions instead.
					return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBox || 
						propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBox);

				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;

				case "ItemValues":
					switch (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType"))
					{
						case LanviRaControlType_Enum.Edit:
							// For Edit, ItemValues is needed either for suggest or for showing
							// descriptions. For example, Suggest NO with InputType Descriptions
							// still shows it.
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NO ||
								propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						case LanviRaControlType_Enum.DynamicComboBox:
						case LanviRaControlType_Enum.DynamicListBox:
							return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
						default:
							return false;
					}

				case "ItemDescriptions":
					switch (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType"))
					{
						case LanviRaControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						case LanviRaControlType_Enum.DynamicComboBox:
						case LanviRaControlType_Enum.DynamicListBox:
							return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
						default:
							return false;
					}

				case "SortDescriptions":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBox ||
						propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBox ||
						(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NO);

				case "CaseSensitive":
				case "SuggestMaxItems":
				case "FilterOperator":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NO;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.RadioButton;

				case "Conditions":
				case "InstantiatedAttributes":
					// Unlike the other cases, this one reads DataSourceFrom, Suggest and InputType
					// from this node's own properties, not from propertyBag. Only ControlType
					// comes from the bag.
					return ((propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBox || 
						propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBox) &&
						DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes) || 
                                (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit &&
						         (Suggest != ATT.Suggest_Enum.NO || InputType == ATT.InputType_Enum.Descriptions));

				case "Values":
					return (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.ComboBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.ListBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.RadioButton);

				case "EmptyItem":
					return (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.ComboBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.ListBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.RadioButton) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBox);

				// Requires EmptyItem to be true and one of the same five control types that show
				// EmptyItem.
				case "EmptyItemText":
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
							((propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.ComboBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.ListBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.RadioButton) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBox) ||
							(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBox));
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IValidatePropertyMethods

		/// <summary>
		/// Answers whether a candidate value is acceptable for a property, given the sibling values
		/// in propertyBag. A name not listed throws, so every property with a valid resolver needs
		/// a case here.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				// The check is skipped (returns true) when the source is not DataProvider or when
				// no value is chosen. Otherwise the name has to exist in the chosen data
				// provider's output SDT.
				case "DataProviderItemValues":
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				case "DataProviderItemDescriptions":
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				case "UncheckValue":
				case "CheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") != LanviRaControlType_Enum.CheckBox || !string.IsNullOrEmpty(value as string);
				// Mirrors the visibility rule: when ItemValues is shown, it must be non-null. For
				// example, Edit with Suggest NO and InputType Values returns true for null, while
				// any Suggest other than NO requires a value.
				case "ItemValues":
					switch(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType"))
					{
						case LanviRaControlType_Enum.Edit:
							return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") == ATT.Suggest_Enum.NO &&
								propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions) || value != null;
						case LanviRaControlType_Enum.DynamicComboBox:
						case LanviRaControlType_Enum.DynamicListBox:
							return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider) || value != null;
						default:
							return true;
					}
				case "ItemDescriptions":
					switch(propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType"))
					{
						case LanviRaControlType_Enum.Edit:
							return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions) || value != null;
						case LanviRaControlType_Enum.DynamicComboBox:
						case LanviRaControlType_Enum.DynamicListBox:
							return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider) || value != null;
						default:
							return true;
					}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Returns true when no data provider is resolved, so an unset DataProvider never fails
		/// this check. Otherwise it resolves the provider's OutputSDT through the form's model and
		/// looks up value.ToString() from the SDT root.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null) return true;
			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}
		
		/// <summary>
		/// Returns null for a null reference, or when the referenced object is not a DataProvider.
		/// Callers treat null as "no data provider chosen".
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if ((objectReference == null)) return null;
			return objectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}
		#endregion

		#region INodeValidPropertyMethods

		/// <summary>
		/// Collects every error into output instead of stopping at the first one, and returns false
		/// if any was added. Each error is positioned on this node.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			if (this.ControlType == LanviRaControlType_Enum.Switch)
			{
				// A Switch control is allowed only when the root form uses the responsive web
				// design generator.
				WebFormNode root = this.FormDesignerPart.RootElement as WebFormNode;
				if (root.WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			// The data provider checks run for dynamic combo/list boxes, and for Edit with
			// Descriptions input, whenever DataSourceFrom is DataProvider.
			if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox ||
				(this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions)) &&
				this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				if (DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty,
					MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
				else
				{
                    // From here on the DataProvider is non-null. Its output SDT is resolved next,
                    // and a missing SDT is reported and ends the checks on item names.
                    var dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
					Jalnora.Genexus.Common.Objects.SDT sdt =
						dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataprovider.Model) as Jalnora.Genexus.Common.Objects.SDT;
					if (sdt == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataprovider.Name),
							MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
					else
					{
						string dpItemValue = this.DataProviderItemValues;
						if (!string.IsNullOrEmpty(dpItemValue))
						{
							// The item name is matched case-insensitively against the root's
							// direct Items only. An empty name is its own error.
							if (!((from i in sdt.SDTStructure.Root.Items where i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase) select i).FirstOrDefault() is SDTItem))
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataprovider.Name), 
									MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
						}
						else
						{
							output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}

						string dpItemDescription = this.DataProviderItemDescriptions;
						if (!string.IsNullOrEmpty(dpItemDescription))
						{
							SDTItem item = (from i in sdt.SDTStructure.Root.Items where i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase) select i).FirstOrDefault() as SDTItem;
							if (item == null)
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataprovider.Name), 
									MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							else
							{
								// A description item must be a character type: CHARACTER, VARCHAR
								// or LONGVARCHAR. A NUMERIC item named here is reported as an
								// error.
								if(item.Type != eDBType.CHARACTER && item.Type != eDBType.VARCHAR && item.Type != eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
							}
						}
						else
						{
							output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, 
	                            MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}
					}
				}
			}

			return valid;
		}


		#endregion

		#region IgetTypesObjectsMethods

		/// <summary>
		/// Returns the object that gives the control its type. For a variable parent, that is the
		/// object its BasedOn points to; for an attribute parent, it is the attribute. Either
		/// returns null when that reference is unset, and any other parent type throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn == null) return null;
				return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
			}
			if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute == null) return null;
				return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		#region IgetDefaultValueMethods

        /// <summary>
        /// Gets the name of the first SDT leaf item that matches with the specified type.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        /// <param name="type">The type.</param>
        private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
        {
            // Walks the root's SDTItem entries in the order GetItems returns them and returns the
            // name of the first leaf whose type matches exactly. For example, with items Id
            // (NUMERIC) and Name (CHARACTER), asking for CHARACTER returns "Name". If no leaf
            // matches, it returns null.
            foreach (var item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").
                GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// Works out the control's data type from its parent. For an attribute, it is the
        /// attribute's type; for a variable with BasedOn, it is the based-on object's type. A
        /// variable with no BasedOn falls back to NUMERIC, and any other node throws.
        /// </summary>
        private eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
        {
            VariableNode var = node as VariableNode;

            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            else if (node is VariableNode)
                if (var.BasedOn != null)
                    return var.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                else
                    return eDBType.NUMERIC;
            else
                throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Fills in default values for the three properties that declare a default resolver. Every
        /// handled case returns true, with value set to null when no default applies. Any other
        /// name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            Jalnora.Genexus.Common.Objects.DataProvider dpProvider = null;
            VariableNode var = null;

			switch (propertyName)
			{
				case "ItemValues":
                    // The default is a reference to the parent variable's based-on object, but
                    // only when the parent is a variable based on an attribute. Otherwise the
                    // default is null.
                    var = this.Parent as VariableNode;
                    if (var != null && var.IsBasedOnAttribute())
                    {
                        value = new BasedOnReference(var.BasedOn.ObjKey);
                        break;
                    }
                    else
                    {
                        value = null;
                        break;
                    }
				case "DataProviderItemValues":
                    dpProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dpProvider != null)
                    {
                        // The value field defaults to the first SDT leaf whose type equals the
                        // parent's data type. For example, a NUMERIC parent with output items Id
                        // (NUMERIC) and Name (CHARACTER) gets "Id".
                        eDBType type = this.GetDataType((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.Parent);
                        value = this.GetFirstSDTItemByType(dpProvider, type);
                        break;
                    }
                    value = null;
                    return true;
					
				case "DataProviderItemDescriptions":
                    dpProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    if (dpProvider != null)
                    {
                        // The description field always looks for a CHARACTER leaf, whatever the
                        // parent's type. It gets null if the SDT has none.
                        value = this.GetFirstSDTItemByType(dpProvider, eDBType.CHARACTER);
                        break;
                    }
                    value = null;
                    return true;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
            return true;
		}

		#endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Deferred iterator: nothing runs until the caller enumerates it. It yields one variable
        /// only for a dynamic combo or list box that has an AdvancedFilters ancestor and a
        /// DataProvider source, and yields nothing otherwise.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            ControlInfoNode node = this;

            if (((node.ControlType == LanviRaControlType_Enum.DynamicComboBox) || (node.ControlType == LanviRaControlType_Enum.DynamicListBox)) &&
                (node.GetParent<AdvancedFilters>() != null) && (node.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider))
            {
                // The DataProvider reference is assumed to be set and to resolve to a data
                // provider here. The output SDT and the OutputCollection flag are both read from
                // that object.
                SDT dataProviderOutput = ((Jalnora.Genexus.Common.Objects.DataProvider)node.DataProvider.GetKBObject(node.FormDesignerPart.Model)).
                    GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(node.FormDesignerPart.Model) as SDT;
                bool isCollection = ((Jalnora.Genexus.Common.Objects.DataProvider)node.DataProvider.GetKBObject(node.FormDesignerPart.Model)).
                    GetPropertyValue<bool>("OutputCollection");

                Variable var = new Variable(varPart);
                // If the provider's output is a collection, the variable is defined on the SDT.
                // Otherwise it is defined on the SDT level named by the root's CollectionItemName.
                if (isCollection)
                {
                    CommonHelpers.DefineVariableOnSDT(var, dataProviderOutput);
                }
                else
                {
                    CommonHelpers.DefineVariableOnSDTLevel(var, dataProviderOutput,
                        (string)dataProviderOutput.SDTStructure.Root.CollectionItemName);
                }
                // The key "DataProviderSdtItem" ties this variable to the VariableDef attribute on
                // the class.
                yield return new FormVariable(var, "DataProviderSdtItem");
            }
        }

        #endregion

		#region IHelpMethods

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion

	}
}
