/*
 * Holds the control settings of one form field whose parent node is an attribute or a variable,
 * and turns them into generator input. Every property is stored in the node's property bag through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty, IsValid and GetDefaultValue decide
 * which settings the designer shows, accepts and pre-fills, based mostly on ControlType, Suggest,
 * InputType and DataSourceFrom. GetControlInfoProperties writes the settings for the current
 * control type into a flat dictionary of keys. InternalValidateData checks a data-provider-backed
 * list against the provider's output SDT, and GetVariables declares the SDT-item variable needed
 * when such a list sits under advanced filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef name "DataProviderSdtItem" is the same tag that GetVariables passes to
	/// FormVariable, which links the variable it yields to the "DP_SDT_ITEM_{InternalName}" name
	/// pattern declared here.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.CouldBeHiddenIfUsedInPropBindings, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// Drives almost every other property: most branches of IsVisibleProperty and IsValid, and
		/// the switch in GetControlInfoProperties, start by reading this value. Most resolver
		/// branches read it as the ATT ControlType enum, not as the LanviRa enum this property is
		/// typed with.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]
		[Category("Control Info"), Description(Constants.PropertiesDescriptions.ControlInfo.ControlType)]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for Edit controls. Any value other than None turns on
		/// the suggest-only settings (FilterOperator, CaseSensitive, SuggestMaxItems) and makes
		/// ItemValues visible and required.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Has no DefaultValue attribute. For Edit controls, the value Descriptions makes
		/// ItemValues, ItemDescriptions, Conditions and InstantiatedAttributes visible, and it also
		/// brings the data-provider checks of InternalValidateData into play.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox and DynamicListBox. Choosing DataProvider hides
		/// ItemValues and ItemDescriptions and shows DataProvider, Parameters and the two
		/// DataProviderItem* name fields instead.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The data provider whose output SDT supplies the list items. InternalValidateData reports
		/// it as an error when it is empty and DataSourceFrom is DataProvider, and GetDefaultValue
		/// reads it to pick the default item fields.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Emitted as DataProviderParameters by the dynamic combo and list box writers whenever it
		/// is not null, even when DataSourceFrom is Attributes.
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
		/// When the parent is a variable based on an attribute, GetDefaultValue pre-fills this with
		/// a reference to that attribute. IsValid requires a value for an Edit that uses suggest or
		/// Descriptions input, and for a dynamic list whose source is not a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required by IsValid only for an Edit with InputType Descriptions, or for a dynamic list
		/// that does not use a data provider. A suggest-only Edit leaves it hidden and optional.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT, not a reference. The
		/// default is the first leaf item whose type equals the parent field's data type, and
		/// IsValid checks that the name exists in that SDT.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemValues")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first leaf SDT item of type CHARACTER. InternalValidateData also
		/// accepts VARCHAR and LONGVARCHAR items here, so a value picked by hand may be one the
		/// default would never choose.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Visible for dynamic combo and list boxes, and for an Edit whose Suggest is not None. It
		/// is written out as ControlSortDescription.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Written as an int by the Edit, DynamicComboBox and DynamicListBox writers, but only
		/// shown in the designer for an Edit with suggest.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Filter operator used to select suggest options.")]
		public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Read only by SetEditControlInfo, which writes it under the key MaxItems.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Visible for ComboBox, ListBox, RadioButton and both dynamic types. It is always written
		/// as AddEmptyItem by those writers, whether it is true or false.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}


		/// <summary>
		/// The static list and radio writers emit this text only while EmptyItem is true. The
		/// dynamic writers emit it whatever EmptyItem holds.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// CheckBox only. It is skipped on output when null, but an empty string is still written.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Used only by Switch controls. It is written inside the WebUserControlProperties XML, not
		/// as a key of its own.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info"), Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info"), Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// For CheckBox controls IsValid rejects null or empty text, so a check box always carries
		/// both check values.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Written as an int under ControlDirection, by SetRadioButtonControlInfo only.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// A where condition text for the item query. The Edit and dynamic list box writers skip it
		/// when it is blank after trimming; the dynamic combo writer emits it whenever it is not
		/// null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// The fixed item list of ComboBox, ListBox and RadioButton controls. The writers turn it
		/// into a single string with its TypeDescriptor converter before storing it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		#endregion

		#region Methods

		#region Properties Handling

		/// <summary>
		/// Adds the settings of the current ControlType to the caller's dictionary. It uses
		/// Dictionary.Add, so the dictionary must not already hold any of the keys that the chosen
		/// writer adds, or Add throws ArgumentException. A control type without a case adds
		/// nothing. The writers only add entries and never reassign the dictionary, so the caller
		/// sees every entry.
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
		/// Unlike the other writers, it stores ControlType as the text "Switch" rather than as an
		/// int.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// The XML wrapper is added only when at least one value is set. For example, a checked
			// value "Y" with an empty unchecked value gives a Properties element holding only the
			// CheckedValue object.
			if (!String.IsNullOrEmpty(SwitchCheckedValue) || !String.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder properties_str = new StringBuilder();
				properties_str.Append("<Properties>");

				if (!String.IsNullOrEmpty(SwitchCheckedValue))
					properties_str.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));

				if (!String.IsNullOrEmpty(SwitchUncheckedValue))
					properties_str.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));

				properties_str.Append("</Properties>");

				properties.Add("WebUserControlProperties", properties_str.ToString());
			}
		}

		/// <summary>
		/// Emits the same keys in the same order as SetComboBoxControlInfo.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Emits nearly the full data-source configuration. Both the attribute-based and the
		/// provider-based keys are written when set, so the choice between them is carried by the
		/// DataSourceFrom key.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			// Only the two known enum values are mapped to text. Any other value leaves out the
			// DataSourceFrom key entirely.
			if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// A reference counts only when it is based on an attribute. It is resolved through the
			// form's model to the attribute's name, so the output holds a name and not a key.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// Trim is called on Conditions.Data, so this line depends on Data being non-null
			// whenever Conditions is set.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			// CaseSensitive is written here but not by the dynamic combo box writer.
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			// Written even when EmptyItem is false, unlike the static list writers, which gate it
			// on EmptyItem.
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Same shape as the dynamic list box writer, except that it omits CaseSensitive and writes
		/// ControlWhere for any non-null Conditions, blank or not.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// For a static combo box the items come from Values. Only AddEmptyItem is written
		/// unconditionally, while EmptyItemText appears only when it is in use.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// CheckedValue and UncheckValue are added even when null, because IsValid is what keeps
		/// them non-empty for check boxes.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);

			if (ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes the fixed Values list, the layout direction and the empty-item settings.
		/// EmptyItemText is added only when EmptyItem is true.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// The Suggest setting is written under the key EditAutocomplete. The suggest options
		/// (FilterOperator, MaxItems, ControlSortDescription, CaseSensitive) are always written for
		/// an Edit, even when Suggest is None.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if ((Conditions != null) && (!String.IsNullOrEmpty(Conditions.Data.Trim())))
				properties.Add("ControlWhere", this.Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		#endregion

		#region IsVisibleProperty

		/// <summary>
		/// Answers the designer's question of whether a property is shown. It reads the pending
		/// values from propertyBag so that the answer follows edits not yet stored on the node.
		/// Every property that carries a visible-resolver attribute in this class has a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			Genexus.Common.Properties.ATT.ControlType_Enum control;
			Genexus.Common.Properties.ATT.DataSourceFrom_Enum datasourcefrom;

			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					// ControlType is read through two different enum types, the ATT enum and the
					// LanviRa enum. Only Switch is compared through the LanviRa enum,
					// so the two are assumed to share numeric values.
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.Edit;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton;

				// These three apply only to an Edit with suggest turned on. For example,
				// ControlType Edit with Suggest None hides all three.
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						&& (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None);

				// EmptyItem is checked first, so the text stays hidden for any control type while
				// the flag is off.
				case "EmptyItemText":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;

					return (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.ListBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton);

				case "EmptyItem":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					return (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.ListBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton);

				// All four data-provider fields need both a dynamic combo or list box and
				// DataSourceFrom set to DataProvider. For example, a DynamicComboBox using
				// Attributes hides all of them.
				case "DataProviderItemValues":
				case "DataProvider":
				case "DataProviderItemDescriptions":
				case "Parameters":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					datasourcefrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					return ((control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox) || (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox))
						&& datasourcefrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

				case "SortDescriptions":
					return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox)
						|| (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						|| ((propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") == Genexus.Common.Properties.ATT.ControlType_Enum.Edit) && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None));

				case "InstantiatedAttributes":
				case "Conditions":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					// Unlike the other cases, DataSourceFrom, Suggest and InputType are read here
					// from this node's stored properties and not from propertyBag.
					if (((control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox) || (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox))
						&& DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
						return true;

					return (control == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						&& (Suggest != Genexus.Common.Properties.ATT.Suggest_Enum.None || InputType == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);

				// ItemValues is visible for an Edit with suggest or Descriptions input, and for a
				// dynamic list that does not draw from a data provider. Every other control type
				// hides it.
				case "ItemValues":
					datasourcefrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					if (control == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None)
							|| (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);

					if ((control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox) || (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox))
						return datasourcefrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

					return false;

				case "ItemDescriptions":
					datasourcefrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					if (control == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

					if ((control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox) || (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox))
						return datasourcefrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

					return false;

				case "DataSourceFrom":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					return (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox);

				case "Values":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");

					return (control == Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.ListBox)
						|| (control == Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton);

				// Reached for a property name that has no case. Adding a visible-resolver
				// attribute to a new property therefore also needs a case here.
				default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		#endregion

		#region IsValid

		/// <summary>
		/// Validates a proposed value for one property against the other pending settings in
		/// propertyBag. Each case returns true whenever its rule does not apply to the current
		/// control type, so only the applicable cases can reject a value.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			Genexus.Common.Properties.ATT.ControlType_Enum control;
			Genexus.Common.Properties.ATT.DataSourceFrom_Enum datasourcefrom;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") != Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox)
						|| !String.IsNullOrEmpty(value as string);

				// For an Edit the value is required only when suggest or Descriptions input is on.
				// For a dynamic list it is required unless the source is a data provider. For
				// example, a DynamicListBox using Attributes with a null value is invalid.
				case "ItemValues":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					datasourcefrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (control == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
					{
						if ((propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None)
							|| (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
							return value != null;

						return true;
					}

					if ((control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox) || (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox))
						return datasourcefrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value != null;

					return true;

				case "ItemDescriptions":
					control = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					datasourcefrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (control == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") != Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							|| value != null;

					if ((control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox) || (control == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox))
						return datasourcefrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value != null;

					return true;

				// Nothing is checked unless the source is a data provider and a name was entered.
				// The name is then looked up in that provider's output SDT.
				case "DataProviderItemValues":
					if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;

					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider((propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"))), value, false);

				// Passes true for searchOnlyChar, but otherwise it follows the same path as the
				// item-values case above.
				case "DataProviderItemDescriptions":
					if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;

					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider((propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"))), value, true);

				// Any other property name has no validation rule and raises an error, so
				// properties with a valid-resolver attribute each need a case here.
				default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Whole-node validation, which adds errors to output. The item-value problem sets isValid
		/// to false and carries on, while every description problem returns at once. For example,
		/// an empty item-value name plus a numeric description field gives two errors. A missing
		/// description name stops at the first of its errors.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			DataProvider dp;
			SDT sdt;
			SDTItem sdtItem;
			string dpItemValue;
			string dpItemDescription;

			// A Switch is accepted only when the root web form uses the ResponsiveWebDesign
			// generator.
			if (ControlType == LanviRaControlType_Enum.Switch && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}

			// Only dynamic lists and Edits with Descriptions input are checked further, and among
			// those only ones that draw from a data provider.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox ||
				(ControlType == LanviRaControlType_Enum.Edit && InputType == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					return isValid;

				if (DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				dp = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
				// The item fields are looked up in the SDT named by the provider's OutputSDT
				// property.
				sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;

				if (sdt == null)
				{
					output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				dpItemValue = DataProviderItemValues;

				if (String.IsNullOrEmpty(dpItemValue))
				{
					output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
				else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
				{
					output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}

				dpItemDescription = DataProviderItemDescriptions;

				if (String.IsNullOrEmpty(dpItemDescription))
				{
					output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				sdtItem = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

				if (sdtItem == null)
				{
					output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				// Description fields must be character-typed: CHARACTER, VARCHAR or LONGVARCHAR.
				if (sdtItem.Type != Genexus.Common.eDBType.CHARACTER && sdtItem.Type != Genexus.Common.eDBType.VARCHAR && sdtItem.Type != Genexus.Common.eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return isValid;
		}

		/// <summary>
		/// Returns true when the provider or its output SDT cannot be resolved, so this check
		/// rejects only a name that is missing from an SDT that does exist. InternalValidateData
		/// reports the unresolved cases.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

			if (sdt == null)
				return true;

			return sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Converts a stored reference into the provider object in the form's model. A null
		/// reference gives null, and a reference to some other kind of object also gives null,
		/// because of the as-cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}
		#endregion

		#region IGetTypedObject

		/// <summary>
		/// Gives the type source of the field this control belongs to. For a variable parent that
		/// is the object it is based on, and for an attribute parent it is the attribute. It
		/// returns null when that link is unset and throws for any other parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn == null)
					return null;

				return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute == null)
					return null;

				return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
			}
			else
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		#region GetDefaultValue

		/// <summary>
		/// Supplies a default for the three properties that have a default resolver. Each case
		/// returns true and may set value to null when no default can be worked out.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			VariableNode parentVariable;
			Jalnora.Genexus.Common.eDBType type;

			switch (propertyName)
			{
				case "ItemValues":
					// Only a variable based on an attribute yields a default. An attribute parent
					// gets null here.
					if (this.Parent is VariableNode && (this.Parent as VariableNode).IsBasedOnAttribute())
					{
						parentVariable = (VariableNode)this.Parent;
						value = new BasedOnReference(parentVariable.BasedOn.ObjKey);
					}
					else
						value = null;
					return true;

				case "DataProviderItemValues":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;

					if (dataProvider != null)
					{
						// The parent's data type picks the field. For example, with an output SDT
						// of leaf items Name (CHARACTER) and Id (NUMERIC), a NUMERIC parent gets
						// "Id" and the description default gets "Name".
						type = GetDataType((BaseDesignerNode)this.Parent);
						value = GetFirstSDTItemByType(dataProvider, type);
					}
					return true;

				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					else
						value = null;

					return true;

				default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Walks the output SDT's items in enumeration order and returns the name of the first leaf
		/// item whose type matches exactly. It returns null if there is none.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Genexus.Common.eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			}

			return null;
		}

		/// <summary>
		/// A variable with no BasedOn is treated as NUMERIC. Any parent that is neither an
		/// attribute nor a variable throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			VariableNode variableNode;

			if (node is AttributeNode)
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			else if (node is VariableNode)
			{
				variableNode = node as VariableNode;

				if (variableNode.BasedOn != null)
					return variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				else
					return Jalnora.Genexus.Common.eDBType.NUMERIC;
			}
			else
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Runs lazily as an iterator, so the code executes only when the result is enumerated. It
		/// yields at most one variable, and only for a dynamic combo or list box that has an
		/// AdvancedFilters ancestor and draws from a data provider.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode node = this;
			DataProvider dataProvider;
			SDT sdt;
			Variable var;

			if ((node.ControlType == LanviRaControlType_Enum.DynamicComboBox || node.ControlType == LanviRaControlType_Enum.DynamicListBox)
				&& node.GetParent<AdvancedFilters>() != null
				&& node.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				dataProvider = node.DataProvider.GetKBObject(node.FormDesignerPart.Model) as DataProvider;
				sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(node.FormDesignerPart.Model) as SDT;
				var = new Variable(varPart);

				// A provider with a collection output gets a variable defined on the whole SDT.
				// Otherwise the variable is defined on the SDT level named by the root's
				// CollectionItemName.
				if (dataProvider.GetPropertyValue<bool>("OutputCollection"))
					CommonHelpers.DefineVariableOnSDT(var, sdt);
				else
					CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdt.SDTStructure.Root.CollectionItemName);

				yield return new FormVariable(var, "DataProviderSdtItem");
			}
		}

		#endregion

		/// <summary>
		/// Return the help pageId.
		/// </summary>
		/// <returns>The help pageId.</returns>
		public override int GetHelpPageId()
		{
			// A fixed page number that the designer uses to open help for this node.
			return 20028;
		}

		#endregion
	}
}
