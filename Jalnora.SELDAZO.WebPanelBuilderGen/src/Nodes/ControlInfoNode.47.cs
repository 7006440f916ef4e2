/*
 * Holds the control settings of a web panel designer node and turns them into property entries for
 * generation. GetControlInfoProperties picks one Set...ControlInfo method by ControlType, and each
 * writes its own keys into the caller's dictionary. The designer asks IsVisibleProperty, IsValid
 * and GetDefaultValue by property name, so each switch must cover every property whose attributes
 * name that resolver, or it throws. InternalValidateData reports errors for switch controls on
 * non-responsive forms and for controls fed by a data provider, checking item names against the
 * provider's output SDT. GetVariables can yield one variable typed on that SDT when the control
 * sits under AdvancedFilters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using KBAttribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRaMessages = LanviRa.Resources.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// "DataProviderSdtItem" is the same key GetVariables passes to the FormVariable it yields, so
	/// the two strings must match for the variable definition declared here to apply.
	/// </summary>
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.FormOnly, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, @"LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties
		/// <summary>
		/// The default is declared with the GeneXus ControlType_Enum.Edit while the property type
		/// is LanviRaControlType_Enum; this relies on the enum numbering alignment described in
		/// IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]
		[Description("")]
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue ("ControlType", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue ("Suggest", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue ("NotifyContextChange", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue ("InputType", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue ("DataSourceFrom", value); }
		}

		/// <summary>
		/// Shown only for dynamic combo and list boxes whose DataSourceFrom is DataProvider.
		/// InternalValidateData, IsValid and the DataProvider* defaults all resolve this reference
		/// to a DataProvider object and read its OutputSDT.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue ("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			set { SetPropertyValue ("Parameters", value); }
		}

		/// <summary>
		/// Its "OnParentChange" default resolver is handled by the ItemValues case of
		/// GetDefaultValue, which copies the parent variable's based-on attribute key.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue ("ItemValues", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue ("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item of the data provider's output SDT, not an attribute. IsValid
		/// checks the name exists in the SDT, GetDefaultValue picks the first leaf item whose type
		/// matches the parent node's data type, and InternalValidateData requires it when the
		/// source is a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue ("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Like DataProviderItemValues, but the default picks the first CHARACTER leaf item, and
		/// InternalValidateData also requires the chosen item to be CHARACTER, VARCHAR or
		/// LONGVARCHAR.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue ("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue ("SortDescriptions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue ("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue ("CaseSensitive", value); }
		}

		/// <summary>
		/// Written out as the "MaxItems" entry only by SetEditControlInfo; the other control types
		/// ignore it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue ("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue ("EmptyItem", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DefaultValue("GX_EmptyItemText")]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue ("EmptyItemText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue ("ControlTitle", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue ("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue ("SwitchUncheckedValue", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue ("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue ("UncheckValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue ("RadioDirection", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set { SetPropertyValue ("Conditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue ("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Sent as "ControlValues" for combo boxes, list boxes and radio buttons, converted to text
		/// by the TypeDescriptor converter registered for its type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue ("Values", value); }
		}

		#endregion

		/// <summary>
		/// Adds entries with Dictionary.Add, so the dictionary must not already hold any key the
		/// chosen method writes, such as "ControlType", or Add throws ArgumentException. A
		/// ControlType value not listed in the switch adds nothing. The dictionary is changed in
		/// place, so the caller sees the new entries.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (this.ControlType)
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
		/// Unlike the other control types, the switch stores "ControlType" as the text "Switch"
		/// instead of the enum's integer value.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");
			// The property block is written only when at least one value is set. For example,
			// checked "S" with unchecked empty gives "<Properties>" plus the CheckedValue fragment
			// plus "</Properties>", with no UncheckedValue fragment.
			if (!String.IsNullOrEmpty(SwitchCheckedValue) || !String.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<Properties>");
				if (!String.IsNullOrEmpty(SwitchCheckedValue))
					sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if (!String.IsNullOrEmpty(SwitchUncheckedValue))
					sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				sb.Append("</Properties>");
				properties.Add("WebUserControlProperties", sb.ToString());
			}
		}


		/// <summary>
		/// EmptyItemText is written only when EmptyItem is true, while AddEmptyItem is always
		/// written, so a consumer can find the flag without the text.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)this.ControlType));
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			if (this.Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// Covers both data sources in one pass: attribute-based items come from ItemValues,
		/// ItemDescriptions, Conditions and InstantiatedAttributes, and data-provider items come
		/// from DataProvider, Parameters and the DPItem field specifiers. Each entry is added only
		/// when its source property is set.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)this.ControlType));
			properties.Add("InputType", ((int)this.InputType));
			if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);
			// Only a reference based on an attribute is written. The knowledge base object is
			// looked up by key and only its name is stored, so the entry holds the attribute name
			// rather than the reference.
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// A Conditions value made only of whitespace adds no ControlWhere entry.
			if (this.Conditions != null)
			{
				if (Conditions.Data.Trim() != "")
					properties.Add("ControlWhere", Conditions.Data);
			}
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			// The field specifiers are passed as the SDT item names chosen by the user or by
			// GetDefaultValue, and they are written whenever they are non-null, even when
			// DataSourceFrom is Attributes.
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			// These flags and the empty-item text are written on every call, whatever the data
			// source and whether EmptyItem is set.
			properties.Add("FilterOperator", ((int)this.FilterOperator));
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Follows the dynamic list box layout, with these differences: Conditions is written
		/// whenever it is non-null, even if its text is blank, and no CaseSensitive entry is added.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)this.ControlType));
			properties.Add("InputType", ((int)this.InputType));
			if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", ((int)FilterOperator));
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)this.ControlType));
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			if (Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// CheckedValue and UncheckValue are written even when null; IsValid requires both to be
		/// non-empty for check boxes, so a value that passed validation is expected here.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)ControlType));
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// ControlDirection is the integer value of RadioDirection.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)this.ControlType));
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			if (this.Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			properties.Add("ControlDirection", ((int)this.RadioDirection));
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// EditAutocomplete carries the Suggest value as an integer. The suggest-related entries
		/// (filter operator, max items, sort and case flags) are written on every call, even when
		/// Suggest is None and the designer hides those properties.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", ((int)this.ControlType));
			properties.Add("EditAutocomplete", ((int)this.Suggest));
			properties.Add("InputType", ((int)this.InputType));
			// ItemValues and ItemDescriptions resolve to attribute names through the form's model,
			// the same way as for the dynamic list and combo boxes.
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (this.Conditions != null)
			{
				if (Conditions.Data.Trim() != "")
					properties.Add("ControlWhere", Conditions.Data);
			}
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", ((int)this.FilterOperator));
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		#region Valid & Visible & DefaultValue property
		/// <summary>
		/// Answers, for each property name, whether the designer should show that property given
		/// the other values in the bag. Any name not handled falls through to the exception at the
		/// end, so each property with a visible resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum controlType;
			switch (propertyName)
			{
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// The Switch options are compared as LanviRaControlType_Enum. The other cases
					// read the same ControlType value as the GeneXus ControlType_Enum, so the
					// numbering of the two enums must stay aligned.
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
				case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					// Check box values and title apply only to check boxes.
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox;
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton;
				case "EmptyItem":
				case "EmptyItemText":
				{
					controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					// EmptyItemText is hidden whenever EmptyItem is false, before the control type
					// is looked at; for example, a combo box with EmptyItem false shows EmptyItem
					// but not EmptyItemText.
					if (propertyName == "EmptyItemText" && !propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					switch (controlType)
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ListBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton:
							return true;
						default:
							return false;
					}
				}
				case "CaseSensitive":
				case "FilterOperator":
				case "SuggestMaxItems":
					// The suggest options show only for an Edit whose Suggest is not None; an Edit
					// with Suggest None, or any other control type, hides all three.
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") != Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None;
				case "SortDescriptions":
				{
					// Dynamic combo and list boxes always show the sort flag; an Edit shows it
					// only with suggest on.
					switch (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType"))
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
							return true;
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None;
						default:
							return false;
					}
				}
				case "DataSourceFrom":
				{
					controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					return controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox ||
						controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox;
				}
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				{
					// The data-provider properties need both a dynamic combo or list box and
					// DataSourceFrom set to DataProvider; with Attributes as source they stay
					// hidden.
					switch (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType"))
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
						default:
							return false;
					}
				}
				case "ItemValues":
				{
					switch (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType"))
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit:
							// An Edit shows ItemValues when it suggests or when its InputType is
							// Descriptions; for example Suggest None with InputType Descriptions
							// still shows it.
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None ||
								propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
							// For dynamic boxes the attribute-based item properties are the
							// counterpart of the data-provider ones: shown exactly when the source
							// is not DataProvider.
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
						default:
							return false;
					}
				}
				case "ItemDescriptions":
				{
					switch (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType"))
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit:
							// An Edit needs item descriptions only for InputType Descriptions;
							// suggest alone shows ItemValues but not ItemDescriptions.
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
						default:
							return false;
					}
				}
				case "Conditions":
				case "InstantiatedAttributes":
				{
					switch (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType"))
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
							// These cases read DataSourceFrom, Suggest and InputType from this
							// node's own properties rather than from the property bag passed in.
							return DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes;
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit:
							return Suggest != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None ||
								InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
						default:
							return false;
					}
				}
				case "Values":
				{
					// Static values apply only to combo boxes, list boxes and radio buttons, the
					// three control types whose Set... methods write ControlValues.
					switch (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType"))
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ListBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton:
							return true;
						default:
							return false;
					}
				}
			}
			throw new WebPanelDesignerException(String.Format(LanviRaMessages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Returns whether a proposed value is acceptable for the named property, given the other
		/// values in the bag. As in IsVisibleProperty, any property name without a case throws, so
		/// each property with a valid resolver needs one here.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum controlType;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					// For a check box both values must be non-empty strings; a value that is not a
					// string counts as empty through the "as" cast. Any other control type accepts
					// anything.
					controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					if (controlType == Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox)
						return !String.IsNullOrEmpty(value as string);
					else
						return true;
				case "ItemValues":
				case "ItemDescriptions":
				{
					controlType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit:
							// For an Edit, ItemValues is required when suggest is on; then both
							// item properties are required when InputType is Descriptions. For
							// example Suggest set and InputType not Descriptions requires
							// ItemValues but accepts a null ItemDescriptions.
							if (propertyName == "ItemValues" &&
								propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)
								return value != null;
							if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
								return value != null;
							return true;
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox:
						case Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox:
							// With a data provider as source the attribute-based items are not
							// used, so null is accepted; with attributes as source both must be
							// set.
							if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
						default:
							return true;
					}
				}
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					{
						// Names are checked only when the source is a data provider. A null value,
						// a missing provider reference or one that does not resolve to a
						// DataProvider is accepted, so the stricter checks happen later in
						// InternalValidateData.
						if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
							return true;

						if (value != null)
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, propertyName == "DataProviderItemDescriptions");

						return true;
					}
			}
			throw new WebPanelDesignerException(String.Format(LanviRaMessages.PELRETECUnableToValidateProperty, propertyName));
		}


		#endregion

		#region DefaultValue
		/// <summary>
		/// Validation runs in a fixed order. The switch check runs first and its failure is kept in
		/// retVal even when the later checks are skipped. The data-provider checks apply only to
		/// dynamic list and combo boxes, or an Edit with InputType Descriptions, whose source is
		/// DataProvider. A missing item value adds an error but validation continues, so both item
		/// errors can be reported together; every later failure returns at once.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool retVal = true;

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// A switch control is accepted only on a form whose generator is Responsive; any
				// other generator reports SwitchOnlyAvailableInRWD.
				WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator != WebFormGenerators_Enum.Responsive)
				{
					output.Add(new OutputError(LanviRaMessages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					retVal = false;
				}
			}

			// For example a plain combo box, or an Edit with any other InputType, stops here and
			// keeps only the switch result.
			if (ControlType != LanviRaControlType_Enum.DynamicListBox &&
				ControlType != LanviRaControlType_Enum.DynamicComboBox &&
				!(ControlType == LanviRaControlType_Enum.Edit && InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
				return retVal;

			if (DataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				return retVal;

			if (DataProvider == null)
			{
				output.Add(new OutputError(LanviRaMessages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The cast gives null when the reference points at something that is not a
			// DataProvider. That case is reported as an error.
			DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataProvider == null)
			{
				output.Add(new OutputError(LanviRaMessages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// The provider's OutputSDT property is read from the provider itself; a missing
			// property or a target that is not an SDT both give null and report the provider as
			// having no output SDT.
			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model) as SDT;

			if (outputSDT == null)
			{
				output.Add(new OutputError(String.Format(LanviRaMessages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			string dpItemValue = DataProviderItemValues;
			if (String.IsNullOrEmpty(dpItemValue))
			{
				retVal = false;
				output.Add(new OutputError(LanviRaMessages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
			}
			else if (outputSDT.SDTStructure.Root.Items.FirstOrDefault(delegate(IStructureItem i) { return (i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)); }) as SDTItem == null)
			{
				retVal = false;
				output.Add(new OutputError(String.Format(LanviRaMessages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
			}

			string dpItemDescription = DataProviderItemDescriptions;
			if (String.IsNullOrEmpty(dpItemDescription))
			{
				output.Add(new OutputError(LanviRaMessages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			SDTItem sdtItem = outputSDT.SDTStructure.Root.Items.FirstOrDefault(delegate(IStructureItem i) { return (i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)); }) as SDTItem;
			if (sdtItem == null)
			{
				output.Add(new OutputError(String.Format(LanviRaMessages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The description item must be a character type; for example a NUMERIC item named in
			// DataProviderItemDescriptions fails here even though it exists.
			if (sdtItem.Type != eDBType.CHARACTER && sdtItem.Type != eDBType.VARCHAR && sdtItem.Type != eDBType.LONGVARCHAR)
			{
				output.Add(new OutputError(String.Format(LanviRaMessages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return retVal;
		}

		/// <summary>
		/// Returns true when the provider or its output SDT cannot be resolved, leaving those cases
		/// to InternalValidateData. Otherwise the value's text is looked up with GetItem on the SDT
		/// root level.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (sdt == null)
				return true;
			return ((SDTLevel)sdt.SDTStructure.Root).GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null both for a null reference and for a reference whose target is not a
		/// DataProvider, so callers need only one null check.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// The type information comes from the parent node: a variable gives the object its BasedOn
		/// key points at, an attribute node gives its attribute. Either returns null when nothing
		/// is set or the object does not implement ITypedObject; any other parent throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				if ((Parent as VariableNode).BasedOn != null)
					return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
				return null;
			}
			else if (Parent is AttributeNode)
			{
				if ((Parent as AttributeNode).Attribute != null)
					return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
				return null;
			}
			throw new WebPanelDesignerException(LanviRaMessages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Every handled case returns true, even when the computed default is null. Property names
		/// other than the three with default resolvers throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			switch (propertyName)
			{
				case "ItemValues":
					// Only a variable based on an attribute gets a default: a new reference to the
					// same object key. Variables based on anything else, and attribute parents,
					// get null.
					if (Parent is VariableNode)
					{
						VariableNode parent = Parent as VariableNode;
						if (parent.IsBasedOnAttribute())
						{
							value = new BasedOnReference(parent.BasedOn.ObjKey); break;
						}
						else
						{
							value = null;
							break;
						}
					}
					else
					{
						value = null;
						break;
					}
				case "DataProviderItemValues":
					dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)Parent));
					break;
				case "DataProviderItemDescriptions":
					dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRaMessages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		/// <summary>
		/// Returns the item name as an object, or null when the provider has no output SDT or no
		/// leaf item of the requested type. The first match in GetItems order wins.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(FormDesignerPart.Model) as SDT;
			if (outputSDT == null)
				return null;
			foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			}
			return null;
		}

		/// <summary>
		/// A variable without a BasedOn reference is treated as NUMERIC; any node other than an
		/// attribute or variable throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{

			if (node is AttributeNode)
				return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as KBAttribute).Type;
			if (node is VariableNode)
			{
				VariableNode parent = node as VariableNode;

				if (parent.BasedOn != null)
					return ((Jalnora.Genexus.Common.ITypedObject)parent.BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
				else
					return eDBType.NUMERIC;
			}
			throw new WebPanelDesignerException(LanviRaMessages.PELRETECErrorInGetNodeDataType);
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// An iterator, so nothing here runs until the result is enumerated. It yields at most one
		/// variable, and only for a dynamic combo or list box that has an AdvancedFilters ancestor
		/// and uses a data provider as source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				this.GetParent<AdvancedFilters>() != null &&
				DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				KBObject dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model);
				SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
				Variable iterVar = new Variable(varPart);

				// When the provider's OutputCollection property is true the variable is defined on
				// the whole output SDT; otherwise it is defined on the root level using the root's
				// collection item name.
				if (dataProvider.GetPropertyValue<bool>("OutputCollection"))
				{
					CommonHelpers.DefineVariableOnSDT(iterVar, outputSdt);
				}
				else
				{
					string varSdtName = ((SDTLevel)outputSdt.SDTStructure.Root).CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(iterVar, outputSdt, varSdtName);
				}

				yield return new FormVariable(iterVar, "DataProviderSdtItem");
			}
		}

		#endregion

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
