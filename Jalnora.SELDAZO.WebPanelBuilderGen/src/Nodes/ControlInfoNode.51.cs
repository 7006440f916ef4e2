/*
 * Holds the settings of the control that shows an attribute or variable on a web form, and turns
 * them into the property set the form is built from. Every setting lives in the node's property
 * bag; the resolver attributes on each property name the other properties its visibility, validity
 * or default depends on, and IsVisibleProperty, IsValid and GetDefaultValue answer for those
 * property names. GetControlInfoProperties switches on ControlType and runs one builder per
 * control kind, each adding its own keys to a shared dictionary. InternalValidateData reports
 * every problem it finds instead of stopping at the first. GetTypedObject, GetDefaultValue and
 * GetDataType expect the parent node to be a VariableNode or AttributeNode and throw for any other
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private,
	  "DP_SDT_ITEM_{InternalName}", true)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// Picks which builder GetControlInfoProperties runs and drives most visibility and
		/// validity rules below. The default is given as ATT.ControlType_Enum.Edit while the
		/// property is LanviRaControlType_Enum, and the resolvers read this same bag entry as
		/// ATT.ControlType_Enum except for the Switch test.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[Description("")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		public LanviRaControlType_Enum ControlType
		{
			get { return this.GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

        /// <summary>
        /// Shown only for Edit controls. The Edit builder writes it as an integer under
        /// EditAutocomplete, and any value other than No makes CaseSensitive, FilterOperator,
        /// SuggestMaxItems and, for Edit, ItemValues visible.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            get { return this.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }
        /// <summary>
        /// Has no visibility resolver, so it stays shown for every kind; every builder except the
        /// Switch one writes it.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(false)]
		[Category("Control Info")]
		public bool NotifyContextChange
        {
            get { return this.GetPropertyValue<bool>("NotifyContextChange"); }
            set { this.SetPropertyValue("NotifyContextChange", value); }
        }

		/// <summary>
		/// Shown only for Edit controls. The Descriptions value makes ItemValues and
		/// ItemDescriptions required for Edit and brings Edit under the data provider checks of
		/// InternalValidateData.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return this.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox and DynamicListBox. Choosing DataProvider hides
		/// ItemValues and ItemDescriptions and shows DataProvider, Parameters and the two
		/// field-name properties instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return this.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The referenced DataProvider's OutputSDT property supplies the structure that the field
		/// names are defaulted from, validated against and used to type the generated variable.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Shown under the same rule as DataProvider; the dynamic builders write its Data whenever
		/// it is set, whatever DataSourceFrom says.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[NodePropertyDefinition()]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return this.GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from the parent variable through GetDefaultValue. The builders write
		/// it, as the resolved object's name, only when it is based on a local attribute or
		/// variable.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required for Edit with Descriptions input and for dynamic kinds fed from attributes;
		/// written only when based on a local attribute or variable.
		/// </summary>
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Names a field of the data provider's output structure. The default is the first leaf
		/// item whose type matches the parent's data type, so a NUMERIC parent attribute picks the
		/// first NUMERIC leaf.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Defaults to the first CHARACTER leaf of the output structure; InternalValidateData
		/// accepts only CHARACTER, VARCHAR or LONGVARCHAR items here.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition()]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. Shown for both dynamic kinds whatever the data source, and for Edit
		/// only while suggest is on.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return this.GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Shown only for Edit with suggest, yet the Edit and both dynamic builders write it as an
		/// integer regardless.
		/// </summary>
		[NodePropertyDefinition()]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
            get { return this.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }

        }

		/// <summary>
		/// Written by the Edit and DynamicListBox builders but not by the DynamicComboBox one.
		/// </summary>
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		public bool CaseSensitive
		{
            get { return this.GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }
        /// <summary>
        /// Defaults to 5 and is written only by the Edit builder, under the key MaxItems.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinition()]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Shown for both dynamic kinds, ComboBox, ListBox and Radio. The static builders add
		/// EmptyItemText only while this is true; the dynamic builders write both keys
		/// unconditionally.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return this.GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Shown only while EmptyItem is true for a kind that shows EmptyItem.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("GX_EmptyItemText")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return this.GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Shown only for CheckBox, and written only when it is not null.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return this.GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

        /// <summary>
        /// Goes into the Properties fragment the Switch builder writes under
        /// WebUserControlProperties, only when non-empty.
        /// </summary>
        [NodePropertyDefinition()]
		[Category("Control Info")]
		[Description("Checked Value")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchCheckedValue
		{
			get { return this.GetPropertyValue<string>("SwitchCheckedValue"); }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}

        /// <summary>
        /// Goes into the same fragment as SwitchCheckedValue, under UncheckedValue, only when
        /// non-empty.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return this.GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// IsValid requires a non-empty string while the kind is CheckBox; the CheckBox builder
		/// writes it as ControlCheckValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
		{
			get { return this.GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Same rule as CheckedValue; written as ControlUnCheckValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return this.GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Shown only for Radio, and written as an integer under ControlDirection.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return this.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// The Edit and DynamicListBox builders skip it when its text is blank after trimming; the
		/// DynamicComboBox builder writes it whenever it is not null.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions
		{
			get { return this.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Written under ControlRestrictedBy by the Edit and both dynamic builders whenever it is
		/// not null.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes
		{
			get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// The fixed value list for ComboBox, ListBox and Radio. Builders turn it into text through
		/// its TypeDescriptor converter before storing it under ControlValues.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Kinds without a case add nothing. Builders use Dictionary.Add, so a dictionary that
		/// already holds one of their keys, such as ControlType, makes Add throw ArgumentException;
		/// pass a dictionary without those keys.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<String, Object> properties)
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
                    SetSwitchControlInfo (ref properties);
                    break;
			}
		}

        /// <summary>
        /// Unlike the other builders, this one writes ControlType as the text "Switch" instead of
        /// an integer, and writes no NotifyContextChange.
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
			properties.Add("ControlType", "Switch");

			// The fragment is built only when at least one value is set, and each entry only for a
			// non-empty value. With a checked value and an empty unchecked value, the fragment
			// holds only the CheckedValue entry.
			if (!String.IsNullOrEmpty(SwitchCheckedValue) || !String.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder builder = new StringBuilder();

				builder.Append("<Properties>");
				if (!String.IsNullOrEmpty(SwitchCheckedValue))
					builder.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if (!String.IsNullOrEmpty(SwitchUncheckedValue))
					builder.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				builder.Append("</Properties>");
				properties.Add("WebUserControlProperties", builder.ToString());
			}
		}

		/// <summary>
		/// Writes the same keys as the ComboBox builder: static values, the empty-item pair and
		/// NotifyContextChange.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// DataSourceFrom is written as text, and only for the Attributes and DataProvider values.
		/// DataProvider and Parameters are written whenever set, even when the source is
		/// Attributes.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// The references are resolved through KBObject.Get on the form's model, and only their
			// names are stored.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.LocalAttributeOrVariable)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.LocalAttributeOrVariable)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (Conditions != null && !String.IsNullOrEmpty(((string)Conditions.Data).Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			// Field names are written whenever not null, including an empty string.
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

			// The empty-item pair is written whatever EmptyItem holds, unlike the static builders.
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Matches the DynamicListBox builder except that Conditions is written without the
		/// blank-text check and CaseSensitive is not written.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.LocalAttributeOrVariable)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.LocalAttributeOrVariable)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// EmptyItemText is added only when EmptyItem is true, so for false the dictionary holds
		/// AddEmptyItem and no text.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Check values are written even when null or empty; IsValid is where they become required.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Like the ComboBox builder, plus ControlDirection for the layout of the options.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Writes the suggest settings (operator, maximum items, sorting, case) even when Suggest
		/// is No.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.LocalAttributeOrVariable)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.LocalAttributeOrVariable)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// A null or blank condition text leaves ControlWhere out of the dictionary.
			if (Conditions != null && !String.IsNullOrEmpty(((string)Conditions.Data).Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

        #endregion

		#region INodeVisibleProperty Members

		/// <summary>
		/// Reads the kind and related settings from the passed property bag, so the answer follows
		/// the values being edited. For example, DynamicComboBox with DataSourceFrom DataProvider
		/// shows DataProvider and hides ItemValues. An unknown property name throws with the node's
		/// Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;

                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;

                // Edit shows it while suggest is on or input is Descriptions; dynamic kinds show
                // it unless the source is DataProvider; every other kind hides it.
                case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    return false;

                // Like ItemValues, except that for Edit only the Descriptions input counts and
                // suggest does not.
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                    return false;

                // Unlike the other cases, DataSourceFrom, Suggest and InputType here come from the
                // node's own properties, with only ControlType read from the bag.
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                        return true;
                    if (controlType != ATT.ControlType_Enum.Edit)
                        return false;
                    return Suggest != ATT.Suggest_Enum.No || InputType == ATT.InputType_Enum.Descriptions;

                case "CaseSensitive":
                case "FilterOperator":
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;

                // Dynamic kinds show it regardless of data source; Edit shows it only with suggest
                // on.
                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        return true;
                    return controlType == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;

                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    // This case compares LanviRaControlType_Enum, because Switch is tested on
                    // that enum rather than on ATT.ControlType_Enum.
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.Radio;

                // Returns false whenever EmptyItem is unset, before looking at the kind.
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        return false;
                    return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.Radio;

                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Radio;

                case "ControlTitle":
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

                case "Values":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    return controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.Radio;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// value is the candidate value for propertyName, checked against the other settings in the
		/// bag. Properties outside these cases throw, so every property with a valid-resolver
		/// attribute needs a case here.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                // For CheckBox the value must be a non-empty string; a value of another type
                // counts as empty because of the as cast.
                case "CheckedValue":
                case "UncheckValue":
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox)
                        return true;
                    return !String.IsNullOrEmpty(value as string);

                // Example: DynamicListBox with Attributes source and a null value returns false;
                // the same with DataProvider source returns true, since the field-name properties
                // take over.
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                    return true;

                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                    return true;

                // Passes when the source is not DataProvider or no name is given. Otherwise the
                // name must be found in the output structure of the data provider now in the bag.
                case "DataProviderItemValues":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        return true;
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        return true;
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
		}

		/// <summary>
		/// Each failed check adds an error at this node's position and clears isValid, so one call
		/// can report several problems.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool isValid = true;

			// Switch is accepted only when the root WebFormNode uses the GenerativeWebForm
			// generator.
			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GenerativeWebForm)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
			}

			// Edit with Descriptions input is checked too, using whatever DataSourceFrom is
			// stored, even though that property is hidden for Edit.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				ControlType == LanviRaControlType_Enum.DynamicListBox ||
				(ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
					else
					{
						DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
						// Without an output structure no field check can run, so only that error
						// is reported.
						SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

						if (outputSDT == null)
						{
							output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							isValid = false;
						}
						else
						{
							string dpItemValue = DataProviderItemValues;
							if (String.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								isValid = false;
							}
							else if (!(outputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								isValid = false;
							}

							// Checked apart from the value field, so an empty value name and a
							// missing description field are both reported.
							string dpItemDescription = DataProviderItemDescriptions;
							if (String.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								isValid = false;
							}
							else
							{
								SDTItem itemDescription = outputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

								if (itemDescription == null)
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									isValid = false;
								}
								else
								{
									// The description field must hold text: CHARACTER, LONGVARCHAR
									// or VARCHAR.
									if (itemDescription.Type != eDBType.CHARACTER && itemDescription.Type != eDBType.LONGVARCHAR && itemDescription.Type != eDBType.VARCHAR)
									{
										output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemValue), MessageLevel.Error, new FormDesignerPosition(this)));
										isValid = false;
									}
								}
							}
						}
					}
				}
			}

            return isValid;
		}

		/// <summary>
		/// A null data provider returns true, leaving the emptiness check to InternalValidateData;
		/// a provider whose OutputSDT does not resolve returns false. Otherwise the value's text is
		/// looked up through the root's GetItem.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			KBObjectReference outputSDTReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			SDT outputSDT = outputSDTReference != null ? outputSDTReference.GetKBObject(FormDesignerPart.Model) as SDT : null;
			if (outputSDT == null)
				return false;

			return outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null for a null reference or one that does not resolve to a DataProvider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
		{
			DataProvider dataProvider;
			if (objectReference != null)
				dataProvider = objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
			else
				dataProvider = null;

			return dataProvider;
		}

		#endregion

		#region IGetTypedObject Members
		/// <summary>
		/// A variable parent yields the object its BasedOn key points to, an attribute parent
		/// yields its attribute; either returns null when unset. Any other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if (((VariableNode)this.Parent).BasedOn != null)
				{
					return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
				}
				else
					return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute != null)
					return ((AttributeNode)this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				else
					return null;
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true for every handled name even when value stays null, which happens when no
		/// data provider is set or no item matches. Unknown names throw with the node's Path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider = null;

            switch (propertyName)
            {
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                    {
                        value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
                    }

                    return true;

                // Defaults to the parent variable's base only when that variable is based on an
                // attribute; otherwise, or for an attribute parent, the default is null.
                case "ItemValues":
                    if (this.Parent is VariableNode)
                    {
                        VariableNode node = this.Parent as VariableNode;
                        if (node.IsBasedOnAttribute())
                        {
                            value = new BasedOnReference(node.BasedOn.ObjKey);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                    else
                        value = null;

                    return true;

                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;

                    if (dataProvider != null)
                    {
                        // The description default is the first CHARACTER leaf, whatever the
                        // parent's type.
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    }

                    return true;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
		}

		/// <summary>
		/// Walks the root's SDTItem entries in the order GetItems returns and takes the first leaf
		/// whose type equals type; returns null when none match. The data provider's OutputSDT must
		/// resolve to an SDT.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// An attribute node gives its attribute's type; a variable with BasedOn gives that typed
		/// object's type; a variable without BasedOn gives NUMERIC. Any other node throws.
		/// </summary>
		private eDBType GetDataType (BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            VariableNode variable = null;
            if (node is VariableNode)
            {
                variable = node as VariableNode;
                if (variable.BasedOn != null)
                {
                    return variable.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                }
                else
                    return eDBType.NUMERIC;
            }

			throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields the variable lazily, so the checks run only when the result is enumerated. At
		/// most one variable comes out, and only for a dynamic kind inside an AdvancedFilters
		/// ancestor with DataProvider as source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				 this.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				this.GetParent<AdvancedFilters>() != null &&
				this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				KBObject dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model);

				// A collection output defines the variable on the whole SDT; otherwise it is
				// defined on the level named by the root's CollectionItemName.
				bool isCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
				SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

				Variable variable = new Variable(varPart);
				if (isCollection)
				{
					CommonHelpers.DefineVariableOnSDT(variable, outputSDT);
					// The DataProviderSdtItem key matches the VariableDef attribute on this class,
					// whose name pattern is DP_SDT_ITEM_{InternalName}.
					yield return new FormVariable(variable, "DataProviderSdtItem");
				}
				else
				{
					string item = outputSDT.SDTStructure.Root.CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(variable, outputSDT, item);
					yield return new FormVariable(variable, "DataProviderSdtItem");
				}
			}
		}

		#endregion

        /// <summary>
        /// Returns a fixed help page id for this node kind.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
