/*
 * Describes how a form field is rendered as an input control and turns that description into
 * generator settings. Every property is stored through GetPropertyValue/SetPropertyValue, and KB
 * references are resolved against FormDesignerPart.Model. GetControlInfoProperties picks one
 * writer from ControlType, and that writer adds keys to a dictionary the caller owns. The property
 * grid asks IsVisibleProperty, IsValid and GetDefaultValue about single properties, and each reads
 * sibling values from the bag it is given. InternalValidateData checks the saved values against
 * the referenced data provider's output SDT. GetVariables yields an SDT variable for dynamic
 * controls that sit under an AdvancedFilters node.
 */
using System;
using System.Collections; using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;

using Jalnora.SELDAZO.ObjectDesigner.Editor.Tabula;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Udm.Framework;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Extensions;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Controls.PropertyGridEditors;
using Artech.Common.Controls.PropertyGridEditors.Domain;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using static Jalnora.Genexus.Common.Properties.ATT;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using Jalnora.SELDAZO.Common.Core;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons),
   ImageProperties = "ControlType",
   InternalNameVisible = false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Local, "DP_SDT_ITEM_{InternalName}", true)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
        /// <summary>
        /// Selects which Set…ControlInfo writer GetControlInfoProperties runs. Through the
        /// resolvers that name "ControlType", it also decides which of the other properties are
        /// shown and which must be filled in.
        /// </summary>
        [NodePropertyDefinition,
        DefaultValue(ControlType_Enum.Edit),
        Category("Control Info"),
        Description("")]
        public LanviRaControlType_Enum ControlType { get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); } set { SetPropertyValue("ControlType", value); } }

    	/// <summary>
    	/// Shown only for Edit controls. Any value other than NotSuggest turns on the suggest
    	/// settings (SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems) and makes
    	/// ItemValues visible and required. SetEditControlInfo writes it as an integer under
    	/// "EditAutocomplete".
    	/// </summary>
    	[Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), DefaultValue((Suggest_Enum)Suggest_Enum.NotSuggest), NodePropertyDefinition]
        public Suggest_Enum Suggest { get { return GetPropertyValue<Suggest_Enum>("Suggest"); } set { SetPropertyValue("Suggest", value); } }

        /// <summary>
        /// Every writer adds this flag except the Switch writer.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue(false)]
    	public bool NotifyContextChange { get { return GetPropertyValue<bool>("NotifyContextChange"); } set { SetPropertyValue("NotifyContextChange", value); } }

        /// <summary>
        /// Shown only for Edit controls. The Descriptions value makes ItemDescriptions visible and
        /// required. It also makes InternalValidateData run the data provider checks for an Edit
        /// control.
        /// </summary>
        [Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), NodePropertyDefinition]
        public InputType_Enum InputType { get { return GetPropertyValue<InputType_Enum>("InputType"); } set { SetPropertyValue("InputType", value); } }

        /// <summary>
        /// Shown only for dynamic combo and list boxes. Attributes enables ItemValues,
        /// ItemDescriptions and Conditions. DataProvider enables DataProvider, Parameters and the
        /// two DataProviderItem… field names instead.
        /// </summary>
        [Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), NodePropertyDefinition, DefaultValue(DataSourceFrom_Enum.Attributes)]
        public DataSourceFrom_Enum DataSourceFrom { get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); } set { SetPropertyValue("DataSourceFrom", value); } }

        /// <summary>
        /// The reference is resolved against FormDesignerPart.Model, and an object that is not a
        /// DataProvider resolves to null. The dynamic writers put the reference object itself into
        /// the dictionary, not a name.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { SetPropertyValue("DataProvider", value); } }

        /// <summary>
        /// Only its Data value is written, under "DataProviderParameters".
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters { get => GetPropertyValue<ObjectParametersType>("Parameters"); set => SetPropertyValue("Parameters", value); }

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT. When no value is set,
		/// GetDefaultValue proposes the first leaf field whose type equals the parent node's data
		/// type. InternalValidateData requires the name to match a root item, ignoring case.
		/// </summary>
		[NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
        BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
        Description("ItemValues")]
		public string DataProviderItemValues { get { return GetPropertyValue<string>("DataProviderItemValues"); } set { SetPropertyValue("DataProviderItemValues", value); } }

		/// <summary>
		/// Holds the name of a field in the output SDT. Its default is the first leaf field of type
		/// CHARACTER. Validation accepts only CHARACTER, VARCHAR or LONGVARCHAR fields.
		/// </summary>
		[NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
        BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
        Description("ItemDescriptions")]
		public string DataProviderItemDescriptions { get { return GetPropertyValue<string>("DataProviderItemDescriptions"); } set { SetPropertyValue("DataProviderItemDescriptions", value); } }

		/// <summary>
		/// Its default is recomputed on "OnParentChange". GetDefaultValue then returns the parent
		/// variable's BasedOn key, but only when that variable is based on an attribute. Writers
		/// emit it only when BasedOn is Attributes, and they write the attribute's name looked up
		/// by ObjKey.
		/// </summary>
		[NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom"),
        BaseDesignerNodeDefaultValueResolver("OnParentChange"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")
		]
        public BasedOnReference ItemValues { get => GetPropertyValue<BasedOnReference>("ItemValues"); set => SetPropertyValue("ItemValues", value); }
 
		/// <summary>
		/// Emitted, like ItemValues, only when the reference is attribute-based, as the attribute's
		/// name under "ControlItemDescription". It is required for Edit controls with InputType
		/// Descriptions and for dynamic controls whose source is not DataProvider.
		/// </summary>
		[NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom"),
        BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")
		]
        public BasedOnReference ItemDescriptions { get => GetPropertyValue<BasedOnReference>("ItemDescriptions"); set => SetPropertyValue("ItemDescriptions", value); }
 
		/// <summary>
		/// Always shown for dynamic controls, and for Edit controls only when suggest is on. It is
		/// written as "ControlSortDescription".
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true),
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")
		]
        public bool SortDescriptions { get { return GetPropertyValue<bool>("SortDescriptions"); } set { SetPropertyValue("SortDescriptions", value); } }

        /// <summary>
        /// Written as its integer value by the Edit writer and by both dynamic writers, whatever
        /// Suggest is set to.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        DescriptionHelper("Filter operator used to select suggest options.")
        ]
        public FilterOperator_Enum FilterOperator { get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); } set { SetPropertyValue("FilterOperator", value); } }

        /// <summary>
        /// Written by the Edit writer and the dynamic list box writer. The dynamic combo box writer
        /// does not add it.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")
        ]
        public bool CaseSensitive { get { return GetPropertyValue<bool>("CaseSensitive"); } set { SetPropertyValue("CaseSensitive", value); } }

        /// <summary>
        /// Only SetEditControlInfo writes it, under the key "MaxItems".
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        DefaultValue(5),
        DescriptionHelper("Maximum number of records used in suggest")
        ]
        public int SuggestMaxItems { get { return GetPropertyValue<int>("SuggestMaxItems"); } set { SetPropertyValue("SuggestMaxItems", value); } }

        /// <summary>
        /// The static combo box, list box and radio button writers add EmptyItemText only when this
        /// is true. Both dynamic writers always add both keys.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType"),
        DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes."),
        DefaultValue(false)]
        public bool EmptyItem { get { return GetPropertyValue<bool>("EmptyItem"); } set { SetPropertyValue("EmptyItem", value); } }

        /// <summary>
        /// IsVisibleProperty hides it whenever EmptyItem is false, whatever the control type.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:EmptyItem"),
        DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true)."),
        DefaultValue("GX_EmptyItemText")]
        public string EmptyItemText { get { return GetPropertyValue<string>("EmptyItemText"); } set { SetPropertyValue("EmptyItemText", value); } }

        /// <summary>
        /// Shown only for check boxes. It is added to the dictionary only when not null.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle { get { return GetPropertyValue<string>("ControlTitle"); } set { SetPropertyValue("ControlTitle", value); } }

        /// <summary>
        /// Together with SwitchUncheckedValue it is packed into a "WebUserControlProperties" block
        /// by SetSwitchControlInfo, and only when non-empty.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType"),
        Description("Checked Value")]
        public string SwitchCheckedValue { get { return GetPropertyValue<string>("SwitchCheckedValue"); } set { SetPropertyValue("SwitchCheckedValue", value); } }

        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType"),
        Description("Unchecked Value")]
        public string SwitchUncheckedValue { get { return GetPropertyValue<string>("SwitchUncheckedValue"); } set { SetPropertyValue("SwitchUncheckedValue", value); } }

        /// <summary>
        /// For check boxes IsValid rejects a null or empty value. Other control types accept any
        /// value.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeValidResolver("ControlType"),
        BaseDesignerNodeVisibleResolver("ControlType")]
        public string CheckedValue { get { return GetPropertyValue<string>("CheckedValue"); } set { SetPropertyValue("CheckedValue", value); } }

        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeValidResolver("ControlType"),
        BaseDesignerNodeVisibleResolver("ControlType")]
        public string UncheckValue { get { return GetPropertyValue<string>("UncheckValue"); } set { SetPropertyValue("UncheckValue", value); } }

        /// <summary>
        /// Written as its integer value under "ControlDirection" for radio buttons.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType"),
        DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        public RadioDirection_Enum RadioDirection { get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); } set { SetPropertyValue("RadioDirection", value); } }

        /// <summary>
        /// Its Data is written as "ControlWhere". The Edit and dynamic list box writers skip
        /// whitespace-only text, but the dynamic combo box writer writes it whenever the object is
        /// set.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions { get => GetPropertyValue<ConditionType>("Conditions"); set => SetPropertyValue("Conditions", value); }

        /// <summary>
        /// Its Data is written as "ControlRestrictedBy" by the Edit writer and both dynamic writers
        /// whenever the object is set.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes { get => GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); set => SetPropertyValue("InstantiatedAttributes", value); }

        /// <summary>
        /// Fixed item list for combo boxes, list boxes and radio buttons. It is serialized with the
        /// TypeDescriptor converter registered for its type.
        /// </summary>
        [NodePropertyDefinition,
        Category("Control Info"),
        BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values { get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); } set { SetPropertyValue("Values", value); } }
		
        /// <summary>
        /// Fills the caller's dictionary with the keys for the current ControlType. The writers use
        /// Dictionary.Add, so a key that is already present throws ArgumentException; pass a
        /// dictionary without these keys. A ControlType with no case leaves the dictionary
        /// unchanged.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
            switch (this.ControlType)
            {
                case LanviRaControlType_Enum.Edit:
                    SetEditControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.RadioButton:
                    SetRadioButtonControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.ComboBox:
                    SetComboBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.ListBox:
                    SetListBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.DynamicComboBox:
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.DynamicListBox:
                    SetDynamicListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.Switch:
                    SetSwitchControlInfo(ref properties);
                    break;
            }
        }

        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            // Switch is the only writer that stores ControlType as the string "Switch"; every
            // other writer stores the integer enum value.
            properties.Add("ControlType", "Switch");
            // The block is built only when at least one value is non-empty, and each empty side is
            // left out. For example, a checked value with an empty unchecked value yields a
            // Properties block with only the CheckedValue entry.
            if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<Properties>");
                if (!string.IsNullOrEmpty(SwitchCheckedValue))
                    sb.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
                if (!string.IsNullOrEmpty(SwitchUncheckedValue))
                    sb.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
                sb.Append("</Properties>");
                properties.Add("WebUserControlProperties", sb.ToString());
            }
        }

        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);
            // EmptyItemText is added only when the empty item is on, so the key is absent
            // otherwise.
            if (EmptyItem) properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
            if (this.Values != null)
            {
                // The converter is looked up from the Values instance, and its string output is
                // what gets stored.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("ControlType", (int)ControlType);
            properties.Add("InputType", (int)this.InputType);
            // DataSourceFrom is stored as its name. An enum value other than Attributes or
            // DataProvider adds no key.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            // The reference is written whenever it is set, even when DataSourceFrom is Attributes.
            if (DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }
            if (Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }
            // Only attribute-based references contribute. The dictionary gets the attribute's
            // name, resolved from ObjKey in the form's model.
            if (this.ItemValues != null)
            {
                if (ItemValues.BasedOn == BasedOnType.Attributes)
                {
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
                }
            }
            if (this.ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attributes)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
                }
            }
            if (Conditions != null)
            {
                // Whitespace-only conditions are dropped; for example, "  " adds no "ControlWhere"
                // key.
                if (!string.IsNullOrEmpty(Conditions.Data.Trim()))
                    properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            // A non-null field name is written even when empty; emptiness is reported by
            // InternalValidateData instead.
            if (DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            // These settings are written every time, whichever data source is selected.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        /// <summary>
        /// Mirrors SetDynamicListBoxControlInfo, with two differences. It writes no
        /// "CaseSensitive", and it writes "ControlWhere" whenever Conditions is set, without the
        /// whitespace check.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);
            if (this.DataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if (DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }
            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            if (this.ItemValues != null)
            {
                if (ItemValues.BasedOn == BasedOnType.Attributes)
                {
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
                }
            }
            if (this.ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attributes)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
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
            if (this.Conditions != null)
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);

        }

        /// <summary>
        /// Same keys as the list box writer: type, empty item flag, optional empty text, notify
        /// flag and the serialized fixed values.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem) properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// The checked and unchecked values are written even when null; IsValid is what flags them
        /// as empty for check boxes.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("ControlType", (int)this.ControlType);
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
			
		}

        /// <summary>
        /// Writes the fixed values plus the direction. Like the static combo and list boxes, it
        /// adds EmptyItemText only when EmptyItem is true.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("ControlType", (int)this.ControlType);
            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("NotifyContextChange", NotifyContextChange);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem) properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Writes the suggest settings (FilterOperator, MaxItems, sort, case) even when Suggest is
        /// NotSuggest. Item values and descriptions are added only for attribute-based references.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)this.InputType);
            if(this.ItemValues != null)
			{
                if (ItemValues.BasedOn == BasedOnType.Attributes)
                {
                    properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
                }
            }
            if (this.ItemDescriptions != null)
            {
                if (ItemDescriptions.BasedOn == BasedOnType.Attributes)
                {
                    properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
                }
            }
            if (this.Conditions != null)
            {
                if (!string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                    properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", NotifyContextChange);

        }

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Reads the pending sibling values from propertyBag so visibility follows edits before
		/// they are stored. A property name with no case throws WebPanelDesignerException, carrying
		/// the name and the node Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "InputType":
				case "Suggest":
					// Both settings only apply to Edit controls.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

				case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // The empty item applies to the two dynamic controls, the static combo and
                    // list boxes, and radio buttons.
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox || controlType == ControlType_Enum.RadioButton;

				case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Checked first, so the text is hidden whenever the empty item is off, even
                    // for a matching control type.
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        return false;
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox || controlType == ControlType_Enum.RadioButton;

				case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Fixed values apply only to controls with a static item list.
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox || controlType == ControlType_Enum.RadioButton;

				case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox;

				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    // Visible only when both conditions hold. For example, a DynamicComboBox with
                    // DataSourceFrom Attributes hides all four properties.
                    return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) && dataSourceFrom == DataSourceFrom_Enum.DataProvider;

				case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // For Edit controls, either suggest or Descriptions input shows ItemValues.
                    // For example, NotSuggest with InputType Descriptions returns true.
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                    if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                        return dataSourceFrom != DataSourceFrom_Enum.DataProvider;
                    return false;

				case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                    if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                        return dataSourceFrom != DataSourceFrom_Enum.DataProvider;
                    return false;

				case "InstantiatedAttributes":
				case "Conditions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Dynamic controls show these only for the Attributes source. Edit controls
                    // show them when suggest is on or the input type is Descriptions, and any
                    // other control type hides them.
                    if ((controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) && DataSourceFrom == DataSourceFrom_Enum.Attributes)
                        return true;
                    if (controlType != ControlType_Enum.Edit)
                        return false;
                    return Suggest != Suggest_Enum.NotSuggest || InputType == InputType_Enum.Descriptions;

                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Dynamic controls always show sorting. Edit controls show it only with
                    // suggest on.
                    if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                        return true;
                    if (controlType != ControlType_Enum.Edit)
                        return false;
                    return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSuggest;

                case "SuggestMaxItems":
                case "CaseSensitive":
                case "FilterOperator":
                    // These tune suggest lookups, so they appear only for Edit controls with
                    // suggest on.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
                        return false;
                    return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSuggest;

				case "RadioDirection":
					// Direction only applies to radio buttons.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					// All three belong to check boxes only.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    // Switch is compared through LanviRaControlType_Enum, while the other cases
                    // use ControlType_Enum.
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
				default:
                    // Every property that names this resolver must have a case above, or the grid
                    // gets this exception.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
		}

		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Returns true whenever the property does not apply to the current settings. It returns
		/// false only when a required value is missing or a data provider field name is not found.
		/// An unhandled property name throws.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Other control types do not use these values. For check boxes, "value as
                    // string" turns a non-string into null, so such a value is also invalid.
                    if (controlType != ControlType_Enum.CheckBox)
                        return true;
                    return !string.IsNullOrEmpty(value as string);

				case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        // For Edit controls, suggest makes the value required. Without suggest it
                        // is required only for Descriptions input. For example, NotSuggest with
                        // InputType Values returns true even when the value is null.
                        if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSuggest)
                            return value != null;
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
                            return true;
                        return value != null;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                    {
                        // The Attributes source requires the reference; the DataProvider source
                        // uses the DataProviderItem… fields instead.
                        if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
                            return true;
                        return value != null;
                    }
                    return true;

				case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        // Required only for Edit controls with Descriptions input.
                        if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
                            return true;
                        return value != null;
                    }
                    if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                    {
                        if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
                            return true;
                        return value != null;
                    }
                    return true;

				case "DataProviderItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                        return true;
                    // A null name is accepted here; InternalValidateData reports the empty field
                    // when the form is validated.
                    if (value == null)
                        return true;
                    // Looks the name up in the output SDT of the data provider currently in the
                    // bag. A missing data provider counts as valid.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom != DataSourceFrom_Enum.DataProvider)
                        return true;
                    if (value == null)
                        return true;
                    // Same lookup as for item values, run against the description field name.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

				default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		#endregion

		#region INodeValidity Members

		/// <summary>
		/// Adds one OutputError per problem found, each positioned at this node, and returns false
		/// if any was added. Some checks return early because later checks need the object they
		/// failed to find.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ok = true;

            if (ControlType == LanviRaControlType_Enum.Switch)
            {
                // The form's root element is cast to WebFormNode, and a Switch is accepted only
                // when its generator is RWD.
                if (((WebFormNode) this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    ok = false;
                }
            }

            // The data provider checks apply to dynamic combo and list boxes, and to Edit controls
            // whose input type is Descriptions.
            if (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox || (ControlType == LanviRaControlType_Enum.Edit && InputType == InputType_Enum.Descriptions))
            {
                // Returning ok here keeps any Switch error already recorded.
                if (DataSourceFrom != DataSourceFrom_Enum.DataProvider)
                    return ok;

                // Without a data provider nothing below can be checked, so validation stops with
                // this single error.
                if (DataProvider == null)
                {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                // The output SDT reference is read from the data provider's own properties and
                // resolved in the model.
                DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
                // The field checks below need the SDT structure, so a missing SDT stops validation
                // here.
                if (outputSdt == null)
                {       
                    output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                // Both item checks below run, so an empty value field and a wrong description
                // field are reported together.
                string dpItemValue = DataProviderItemValues;
                if (string.IsNullOrEmpty(dpItemValue))
                {
                    output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                    ok = false;
                }
                else if (!(((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                {        
                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                    ok = false;
                }

                string dpItemDescription = DataProviderItemDescriptions;
                if (string.IsNullOrEmpty(dpItemDescription))
                {
                    output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                    ok = false;
                }
                else
                {
                    SDTItem dataProviderItemDescription = ((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

                    if (dataProviderItemDescription == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        ok = false;
                    }
                    else if (dataProviderItemDescription.Type != eDBType.CHARACTER && dataProviderItemDescription.Type != eDBType.LONGVARCHAR && dataProviderItemDescription.Type != eDBType.VARCHAR)
                    {
                        output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                        ok = false;
                    }
                }
            }
                   
			return ok;

		}

        /// <summary>
        /// A null data provider yields true, so the name cannot be checked until a provider is
        /// chosen. Otherwise the name is looked up in the output SDT root through GetItem, using
        /// value.ToString().
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null both for a missing reference and for a referenced object that is not a
        /// DataProvider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }
        #endregion

        #region IGetTypedObject Members

        /// <summary>
        /// Takes the type from the parent node. An attribute parent gives the resolved attribute,
        /// and a variable parent gives the object its BasedOn key points to. Any other parent
        /// throws, and null is returned when the attribute or BasedOn is unset.
        /// </summary>
        public ITypedObject GetTypedObject()
		{
            if (Parent is AttributeNode attrNode)
            {
                if (attrNode.Attribute != null)
                    return attrNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
            }
            else if (Parent is VariableNode varNode)
            {
                if (varNode.BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, varNode.BasedOn.ObjKey) as ITypedObject;
            }
            else
                throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            
			return null;
		}
		#endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Always returns true after assigning value, so the grid takes the value, which can be
        /// null. An unhandled property name throws.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            DataProvider dataProvider;
            switch (propertyName)
            {
                case "ItemValues":
                    // Only a variable parent based on an attribute produces a default. An
                    // attribute parent, or a variable without such a base, gets null.
                    if (Parent is VariableNode varNode && varNode.IsBasedOnAttribute())
                        value = new BasedOnReference(varNode.BasedOn.ObjKey);
                    else
                        value = null;
                    break;

                case "DataProviderItemValues":
                    // The default is the first leaf field whose type matches the parent's data
                    // type. For example, a NUMERIC attribute parent picks the first NUMERIC leaf's
                    // name.
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                        value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)Parent));
                    break;

                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
			return true;
		}

        /// <summary>
        /// Walks the output SDT root's items in the order GetItems returns them. Non-leaf items and
        /// items of another type are skipped, and the first remaining name is returned. Null is
        /// returned when nothing matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;

            foreach (SDTItem item in outputSdt.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem == false)
                    continue;

                if (item.Type != type)
                    continue;

                return item.Name;
            }
            return null;
        }

        private eDBType GetDataType(BaseDesignerNode node)
        {
            // An attribute parent gives the attribute's type. A variable parent gives its BasedOn
            // object's type, or NUMERIC when BasedOn is unset. Any other node throws.
            switch (node)
            {
                case AttributeNode attrNode:
                    return (attrNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

                case VariableNode varNodeX:
                    if (varNodeX.BasedOn == null)
                        return eDBType.NUMERIC;
                    return (varNodeX.BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;

                default:
                    throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated, and it yields at most one
        /// variable. A variable is yielded only for a dynamic combo or list box that sits under an
        /// AdvancedFilters ancestor and uses the DataProvider source.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox)
            {
                if (this.GetParent<AdvancedFilters>() != null && this.DataSourceFrom == DataSourceFrom_Enum.DataProvider)
                {
                    KBObject dataProviderVar = this.DataProvider.GetKBObject(FormDesignerPart.Model);
                    SDT sdtVar = dataProviderVar.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                    Jalnora.Genexus.Common.Variable varDP = new Jalnora.Genexus.Common.Variable(varPart);
                    // When the data provider outputs a collection, the variable is defined on the
                    // whole output SDT. Otherwise it is defined on the level named by the root's
                    // CollectionItemName.
                    if (dataProviderVar.GetPropertyValue<bool>("OutputCollection"))
                        CommonHelpers.DefineVariableOnSDT(varDP, sdtVar);
                    else
                        CommonHelpers.DefineVariableOnSDTLevel(varDP, sdtVar, sdtVar.SDTStructure.Root.CollectionItemName);
                    // The "DataProviderSdtItem" id matches the VariableDef on this class, which
                    // declares that variable as local with the name pattern built from
                    // InternalName.
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varDP, "DataProviderSdtItem");
                }
            }

        }
        #endregion


        /// <summary>
        /// Returns the same fixed help page id for every control type.
        /// </summary>
        public override int GetHelpPageId()
		{
			return 20028;
		}

	}
}
