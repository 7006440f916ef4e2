/*
 * Turns the control settings of one web panel designer node into generator properties, and backs
 * the property grid with visibility, validation and default-value rules. The property getters and
 * setters store every setting in the node's property bag. GetControlInfoProperties picks one
 * Set…ControlInfo method by ControlType, and that method adds keys to a dictionary the caller
 * supplies. The grid calls IsVisibleProperty, IsValid and GetDefaultValue with the bag's current,
 * possibly uncommitted, values. InternalValidateData checks the committed values and reports
 * errors, and GetVariables yields one extra variable when a dynamic list reads from a data
 * provider inside an AdvancedFilters ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Properties;

using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Structures;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

using ControlType_Enum = Artech.Genexus.Common.Properties.ATT.ControlType_Enum;
using DataSourceFrom_Enum = Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum;

using KBObject = Artech.Architecture.Common.Objects.KBObject;
using KBModel = Artech.Architecture.Common.Objects.KBModel;
using KBObjectReference = Artech.Architecture.Common.Objects.KBObjectReference;
using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;
using SDT = Artech.Genexus.Common.Objects.SDT;
using Artech.Architecture.UI.Framework.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Settings node that sits under an AttributeNode or a VariableNode. GetTypedObject and
    /// GetDataType throw for any other parent. Its rules depend on the parent's type or attribute.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Global, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
    {
        #region Properties

        /// <summary>
        /// Drives the dispatch in GetControlInfoProperties and almost every case in
        /// IsVisibleProperty and IsValid. Changing its enum values affects both the emitted integer
        /// codes and the grid rules.
        /// </summary>
        [Category("Control Info"), Description(""), NodePropertyDefinition, DefaultValue(ControlType_Enum.Edit)]
        public LanviRaControlType_Enum ControlType { get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); } set { SetPropertyValue("ControlType", value); } }

        /// <summary>
        /// Only visible for Edit controls. Any value other than None makes the suggest settings
        /// (SuggestMaxItems, FilterOperator, CaseSensitive, SortDescriptions) visible and makes
        /// ItemValues required.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue(ATT.Suggest_Enum.None), BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.Suggest_Enum Suggest { get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); } set { SetPropertyValue("Suggest", value); } }

        [Category("Control Info"), NodePropertyDefinition, DefaultValue(false)]
        public bool NotifyContextChange { get { return GetPropertyValue<bool>("NotifyContextChange"); } set { SetPropertyValue("NotifyContextChange", value); } }

        /// <summary>
        /// For Edit, Descriptions makes both ItemValues and ItemDescriptions required. It also
        /// brings Edit into the data provider checks in InternalValidateData.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        public InputType_Enum InputType { get { return GetPropertyValue<InputType_Enum>("InputType"); } set { SetPropertyValue("InputType", value); } }

        /// <summary>
        /// Only shown for dynamic combo and list boxes. Attributes uses ItemValues,
        /// ItemDescriptions, Conditions and InstantiatedAttributes. DataProvider uses the
        /// DataProvider* properties instead.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue(DataSourceFrom_Enum.Attributes), BaseDesignerNodeVisibleResolver("ControlType")]
        public DataSourceFrom_Enum DataSourceFrom { get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); } set { SetPropertyValue("DataSourceFrom", value); } }

        /// <summary>
        /// Reference to the data provider object. Its OutputSDT property is resolved against the
        /// model to find the item names used by DataProviderItemValues and
        /// DataProviderItemDescriptions.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, KBObjectReferenceSettings(typeof(DataProvider)),BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { SetPropertyValue("DataProvider", value); } }

        /// <summary>
        /// Emitted as DataProviderParameters from its Data text for dynamic combo and list boxes
        /// when it is set.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters { get { return GetPropertyValue<ObjectParametersType>("Parameters"); } set { SetPropertyValue("Parameters", value); } }

        /// <summary>
        /// Emitted as ControlItemValues only when BasedOn is Attribute; the referenced object's
        /// Name is the value written.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom"),
        BaseDesignerNodeDefaultValueResolver("OnParentChange"), //node can compare with attribute type so on attribute select should fire OnParentChange (when on attribute change)
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemValues { get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemValues"); } set { SetPropertyValue("ItemValues", value); } }

        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
        BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemDescriptions { get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); } set { SetPropertyValue("ItemDescriptions", value); } }

        /// <summary>
        /// Holds an item name in the data provider's output SDT. IsValid looks it up with GetItem,
        /// and InternalValidateData matches it case-insensitively against the SDT root's items.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, Description("ItemValues"), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), 
        BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemValues { get { return GetPropertyValue<string>("DataProviderItemValues"); } set { SetPropertyValue("DataProviderItemValues", value); } }

        /// <summary>
        /// Must name an SDT item of type CHARACTER, VARCHAR or LONGVARCHAR, which
        /// InternalValidateData checks. The default value is the first leaf item of type CHARACTER.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, Description("ItemDescriptions"), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
        BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemDescriptions { get { return GetPropertyValue<string>("DataProviderItemDescriptions"); } set { SetPropertyValue("DataProviderItemDescriptions", value); } }

        [Category("Control Info"), NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions { get { return GetPropertyValue<bool>("SortDescriptions"); } set { SetPropertyValue("SortDescriptions", value); } }

        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
        DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator { get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); } set { SetPropertyValue("FilterOperator", value); } }

        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
         DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive { get { return GetPropertyValue<bool>("CaseSensitive"); } set { SetPropertyValue("CaseSensitive", value); } }

        /// <summary>
        /// Emitted as MaxItems, and only by the Edit path.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue(5), DescriptionHelper("Maximum number of records used in suggest"), BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public int SuggestMaxItems { get { return GetPropertyValue<int>("SuggestMaxItems"); } set { SetPropertyValue("SuggestMaxItems", value); } }

		/// <summary>
		/// Static combo and list boxes and radio buttons add EmptyItemText only when this is true.
		/// The dynamic paths always add both keys.
		/// </summary>
		[Category("Control Info"), NodePropertyDefinition, DefaultValue(false), BaseDesignerNodeVisibleResolver("ControlType"),
		DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem { get { return GetPropertyValue<bool>("EmptyItem"); } set { SetPropertyValue("EmptyItem", value); } }

        /// <summary>
        /// Visible only when EmptyItem is true on a control type that supports it. The default is
        /// the literal text shown.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, DefaultValue("GX_EmptyItemText"),
			DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true)."), BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        public string EmptyItemText { get { return GetPropertyValue<string>("EmptyItemText"); } set { SetPropertyValue("EmptyItemText", value); } }

        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle { get { return GetPropertyValue<string>("ControlTitle"); } set { SetPropertyValue("ControlTitle", value); } }

        /// <summary>
        /// Used only by the Switch path. There it is written into the WebUserControlProperties
        /// fragment, not as a separate key.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, Description("Checked Value"), BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchCheckedValue { get { return GetPropertyValue<string>("SwitchCheckedValue"); } set { SetPropertyValue("SwitchCheckedValue", value); } }

        [Category("Control Info"), NodePropertyDefinition, Description("Unchecked Value"), BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchUncheckedValue { get { return GetPropertyValue<string>("SwitchUncheckedValue"); } set { SetPropertyValue("SwitchUncheckedValue", value); } }

        /// <summary>
        /// For CheckBox, IsValid rejects null or empty text, but SetCheckBoxControlInfo adds it
        /// whatever it holds.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition,BaseDesignerNodeValidResolver("ControlType") ,BaseDesignerNodeVisibleResolver("ControlType")]
        public string CheckedValue { get { return GetPropertyValue<string>("CheckedValue"); } set { SetPropertyValue("CheckedValue", value); } }

        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeValidResolver("ControlType"), BaseDesignerNodeVisibleResolver("ControlType")]
        public string UncheckValue { get { return GetPropertyValue<string>("UncheckValue"); } set { SetPropertyValue("UncheckValue", value); } }

        [Category("Control Info"), NodePropertyDefinition, DefaultValue(SDTITEM.RadioDirection_Enum.Vertical), BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.RadioDirection_Enum RadioDirection { get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); } set { SetPropertyValue("RadioDirection", value); } }

        /// <summary>
        /// Emitted as ControlWhere from its Data text. The Edit and dynamic list box paths skip it
        /// when Data is blank after trimming.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions { get { return GetPropertyValue<ConditionType>("Conditions"); } set { SetPropertyValue("Conditions", value); } }

        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes { get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); } set { SetPropertyValue("InstantiatedAttributes", value); } }

        /// <summary>
        /// Fixed value list for static combo and list boxes and radio buttons. Its TypeDescriptor
        /// converter turns it into the ControlValues string.
        /// </summary>
        [Category("Control Info"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values { get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); } set { SetPropertyValue("Values", value); } }

        #endregion

        #region IGetControlCodeProperties

        /// <summary>
        /// Casts to the different widget types, gets the node info and puts it into properties.
        /// </summary>
        /// <param name="properties">Dictionary to add the properties.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Each case calls Dictionary.Add, so the dictionary passed in must not already hold
            // any of the keys that case writes. A repeated key makes Add throw.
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
                // Any other control type adds nothing, so the dictionary comes back unchanged.
                default:
                    break;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            // Unlike every other path, the control type is written as the text "Switch" rather
            // than as an integer code.
            properties.Add("ControlType",  "Switch");
            // The fragment is built only when at least one value is set. Example: checked "Y" and
            // unchecked empty gives <Properties>, then the CheckedValue fragment, then
            // </Properties>.
            if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
            {
                sb = new StringBuilder();
                sb.Append("<Properties>");
                if (!string.IsNullOrEmpty(SwitchCheckedValue))
                    sb.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
                if (!string.IsNullOrEmpty(SwitchUncheckedValue))
                    sb.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
                sb.Append("</Properties>");
                // WebUserControlProperties is absent when both switch values are null or empty.
                properties.Add("WebUserControlProperties", sb.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // The enum's integer value is the ControlType code the generator receives for every
            // non-switch control.
            properties.Add("ControlType", (int)ControlType);

            properties.Add("AddEmptyItem", EmptyItem);

            // EmptyItemText is omitted when EmptyItem is false, so consumers must treat a missing
            // key as no empty item.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
			}

            properties.Add("NotifyContextChange", NotifyContextChange);

            if (Values != null)
            {
                // The converter is looked up from the Values instance's type, and the result is a
                // single string.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            properties.Add("InputType", (int)InputType);

            // Any DataSourceFrom value other than these two leaves the DataSourceFrom key out of
            // the dictionary.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            // The reference object itself is stored, not its name. Consumers receive a
            // KBObjectReference.
            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);

            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            // The attribute object is looked up in the FormDesignerPart's model by ObjKey, and
            // only its Name is written.
            if (ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(((FormDesignerPart)this.FormDesignerPart).Model, ItemValues.ObjKey).Name);

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(((FormDesignerPart)this.FormDesignerPart).Model, ItemDescriptions.ObjKey).Name);

            // A Conditions value that is empty or only whitespace produces no ControlWhere key.
            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
                properties.Add("ControlWhere", Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            // Both data provider field specifiers are written when non-null, even when
            // DataSourceFrom is Attributes.
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

            if (DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

            properties.Add("FilterOperator", (int)FilterOperator);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("CaseSensitive", CaseSensitive);

            properties.Add("AddEmptyItem", EmptyItem);

            // EmptyItemText is added without checking EmptyItem, unlike the static list box path.
            properties.Add("EmptyItemText", EmptyItemText);

            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            properties.Add("InputType", (int)InputType);

            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (DataProvider != null)
                properties.Add("DataProvider", DataProvider);

            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            if (ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(((FormDesignerPart)this.FormDesignerPart).Model, ItemValues.ObjKey).Name);

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(((FormDesignerPart)this.FormDesignerPart).Model, ItemDescriptions.ObjKey).Name);

            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

            if (DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

            // The combo box path adds ControlWhere for any non-null Conditions, including blank
            // text, unlike the list box and Edit paths.
            if (Conditions != null)
                properties.Add("ControlWhere", Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            // FilterOperator and SortDescriptions are always written. CaseSensitive is not among
            // the combo box keys.
            properties.Add("FilterOperator", (int)FilterOperator);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("AddEmptyItem", EmptyItem);

            properties.Add("EmptyItemText", EmptyItemText);

            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            // A null title leaves ControlTitle out, but an empty string is still added.
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            // Check values are added even when null. Empty values are only caught by IsValid in
            // the grid.
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }
                                                                                                                                                                        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)ControlType);

            // The radio button writes ControlValues and ControlDirection, plus the same empty-item
            // keys as the static combo box.
            if (Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }

            // RadioDirection is written as its integer value under ControlDirection.
            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("NotifyContextChange", NotifyContextChange);

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // Suggest is emitted under EditAutocomplete as an integer, next to InputType,
            // whichever suggest mode is chosen.
            properties.Add("ControlType", (int)ControlType);

            properties.Add("EditAutocomplete", (int)Suggest);

            properties.Add("InputType", (int)InputType);

            if (ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(((FormDesignerPart)this.FormDesignerPart).Model, ItemValues.ObjKey).Name);

            if (ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(((FormDesignerPart)this.FormDesignerPart).Model, ItemDescriptions.ObjKey).Name);

            // Same trimmed blank check as the dynamic list box, so whitespace-only conditions are
            // dropped.
            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
                properties.Add("ControlWhere", Conditions.Data);

            if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);			

            properties.Add("FilterOperator", (int)FilterOperator);
            // The suggest settings are always written for Edit, even when Suggest is None and the
            // grid hides them.
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
            properties.Add("NotifyContextChange", NotifyContextChange);
        }

        #endregion
        #region IPropertyGridVisibilityResolver Members
        //==============================================================================================

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Visibility reads the current values from the property bag, so the grid reflects
            // edits that are not committed yet. ControlType is read as ControlType_Enum, which
            // matches the LanviRa values for the shared control types.
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;
            // Every property with a BaseDesignerNodeVisibleResolver attribute needs a case here.
            // The default branch throws for any name that is not listed.
            switch (propertyName)
            {
                case "ControlTitle":
                case "CheckedValue":
                case "UncheckValue":
                    // Title and check values belong only to the CheckBox type.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                // Switch exists only in LanviRaControlType_Enum, so these two properties compare
                // against that enum.
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                // The radio direction is shown only for RadioButton.
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "InputType":
                case "Suggest":
                    // Input type and suggest mode apply only to Edit.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                // Empty items apply to both combo and list box kinds and to radio buttons, and
                // never to Edit or CheckBox.
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox ||
                        controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox ||
                        controlType == ControlType_Enum.RadioButton;
                // This needs both a supporting control type and EmptyItem set to true in the bag.
                // For example, a ComboBox with EmptyItem false hides the text.
                case "EmptyItemText":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        //EmptyItem == true, not Edit control
                        if (propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        {
                            return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox ||
                                controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox ||
                                controlType == ControlType_Enum.RadioButton;
                        }
                        else
                            return false;
                    }
                // For Edit, this is shown when suggest is active or InputType is Descriptions.
                // Example: Suggest None with InputType Values hides it.
                case "ItemValues":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                                propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                        // Dynamic controls hide ItemValues when the data provider source is
                        // chosen, since DataProviderItemValues takes its place.
                        return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom != DataSourceFrom_Enum.DataProvider;
                    }
                // Unlike ItemValues, Edit shows this only for InputType Descriptions; suggest
                // alone is not enough.
                case "ItemDescriptions":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                        return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) &&
                            dataSourceFrom != DataSourceFrom_Enum.DataProvider;
                    }
                // The data provider group shows only for dynamic combo or list boxes whose
                // DataSourceFrom in the bag is DataProvider.
                case "DataProvider":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "Parameters":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) &&
                        dataSourceFrom == DataSourceFrom_Enum.DataProvider;
                // The source choice is offered only for dynamic combo and list boxes. Other types
                // keep whatever value is stored.
                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox;
                // These three need an Edit control with Suggest not None. Example: Edit with
                // Suggest None hides all three.
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                // Sorting is shown for both dynamic controls and for Edit with suggest active.
                case "SortDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox ||
                        (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                // Unlike the other cases, DataSourceFrom, Suggest and InputType here come from the
                // node's own properties, not from the bag; only ControlType is read from the bag.
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if ((controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) &&
                        DataSourceFrom == DataSourceFrom_Enum.Attributes)
                        return true;
                    if (controlType != ControlType_Enum.Edit)
                        return false;
                    return Suggest != ATT.Suggest_Enum.None || InputType == InputType_Enum.Descriptions;
                // Fixed value lists apply to the static combo box, static list box and radio
                // button only.
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox ||
                        controlType == ControlType_Enum.RadioButton;
                default:
                    // The message is formatted with the property name and this node's Path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion IPropertyGridVisibilityResolver Members
        #region IPropertyValidator Members
        //===================================================================================

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ControlType_Enum controlType;
            DataSourceFrom_Enum dataSourceFrom;
            // Whenever the property does not apply to the current control type or source, the case
            // returns true. Only applicable, missing values fail.
            switch (propertyName)
            {
                // For CheckBox, a value that is not a string counts as empty through the as cast
                // and fails.
                case "CheckedValue":
                case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.CheckBox)
                        return !string.IsNullOrEmpty(value as string);
                    else
                        return true;
                // The required conditions match the visibility rules in IsVisibleProperty.
                // Example: Edit with InputType Descriptions and a null value returns false.
                case "ItemValues":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
                                propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return value != null;
                            else
                                return true;
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                        {
                            // With a data provider source, attribute-based item values are not
                            // used, so any value passes.
                            if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
                                return true;
                            else
                                return value != null;
                        }
                        else
                            return true;
                    }
                // Required only for Edit with InputType Descriptions, or for dynamic controls
                // reading attributes.
                case "ItemDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return value != null;
                            else
                                return true;
                        }
                        else if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                        {
                            if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
                                return true;
                            else
                                return value != null;
                        }
                        else
                            return true;
                    }
                // Checks the name against the output SDT of the data provider currently chosen in
                // the bag. If the provider cannot be resolved, the check passes.
                case "DataProviderItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    else
                        return true;
                // The same lookup as item values. The final argument differs, but the shared
                // helper only checks that the item exists.
                case "DataProviderItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    else
                        return true;
                default:
                    // Any property with a BaseDesignerNodeValidResolver that is not listed above
                    // ends here and throws.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Checks the committed property values and adds an error for each failure it finds. It
        /// keeps going after a failure, so one call can report several errors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            // The FormDesignerPart's root element must be a WebFormNode for this cast. Switch is
            // refused when its generator is HTML.
            if (ControlType == LanviRaControlType_Enum.Switch &&
                ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.HTML)
            {
                output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            // Edit with InputType Descriptions is included here, even though the grid offers
            // DataSourceFrom only for dynamic controls, so the stored value decides for Edit.
            if ((ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox ||
                (ControlType == LanviRaControlType_Enum.Edit && InputType == InputType_Enum.Descriptions)) &&
                DataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                // A missing reference is reported as an empty data provider, and the SDT checks
                // are skipped.
                if (DataProvider == null)
                {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    isValid = false;
                }
                else
                {
                    // If the reference does not resolve to a DataProvider, dp is null, and the
                    // empty-provider message below is reused.
                    DataProvider dp = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
                    SDT sdt = dp == null ? null : dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
                    // The item checks run only after the output SDT has been found in the model.
                    if (sdt == null)
                    {
                        output.Add(new OutputError(dp == null ? Messages.DataProviderPropertyCannotBeEmpty : string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    else
                    {
                        // Item values must name a root-level SDT item, matched case-insensitively.
                        // Example: "code" matches an item named Code. Its type is not checked.
                        string dpItemValue = DataProviderItemValues;
                        if (string.IsNullOrEmpty(dpItemValue))
                        {
                            output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                            isValid = false;
                        }
                        else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                        {
                            output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                            isValid = false;
                        }

                        // The description check runs even when the item value check failed, so
                        // both problems can be reported together.
                        string dpItemDescription = DataProviderItemDescriptions;
                        if (string.IsNullOrEmpty(dpItemDescription))
                        {
                            output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                            isValid = false;
                        }
                        else
                        {
                            SDTItem sdtItem = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                            // Accepted types are CHARACTER, LONGVARCHAR and VARCHAR. Example: a
                            // NUMERIC item named Price gives the must-be-string error.
                            if (sdtItem == null)
                            {
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                isValid = false;
                            }
                            else if (sdtItem.Type != eDBType.CHARACTER && sdtItem.Type != eDBType.LONGVARCHAR && sdtItem.Type != eDBType.VARCHAR)
                            {
                                output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                isValid = false;
                            }
                        }
                    }
                }
            }
            // Returns false when any error was added to output above.
            return isValid;
        }


        /// <summary>
        /// Gets if a data provider sdt item has text and sdt and pair.
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <param name="value">Item to search as in Level.GetItem method.</param>
        /// <param name="searchOnlyChar"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            // When no data provider or output SDT can be resolved, the item check does not fail.
            // Those cases are reported by InternalValidateData instead.
            if (dataProvider == null)
                return true;

            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            if (sdt == null)
                return true;
            // Uses the root level's GetItem with the value's text. The caller has already made
            // sure the value is non-null.
            return sdt.SDTStructure.Root.GetItem(value.ToString()) != null;    
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference whose object is not a
        /// DataProvider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }
        #endregion IPropertyValidator Members

        #region IGetTypedObject Members

        /// <summary>
        /// Gives the typed object behind the parent node, an attribute or a variable's BasedOn
        /// object. It returns null when that reference is unset or the object is not an
        /// ITypedObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITypedObject GetTypedObject()
        {
            // The parent's type decides the lookup. Any parent other than AttributeNode or
            // VariableNode throws.
            if (this.Parent is AttributeNode)
            {
                if (((AttributeNode)this.Parent).Attribute != null)
                    return ((AttributeNode)this.Parent).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
                else
                    return null;
            }
            else if (this.Parent is VariableNode)
            {
                // A variable without BasedOn has no typed object, so the result is null.
                if (((VariableNode)this.Parent).BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
                else
                    return null;
            }
            else
                throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);

        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Every handled case returns true, even when value ends up null. Callers tell "no default"
        /// apart by the value, not by the return flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            DataProvider dp;

            switch (propertyName)
            {
                case "ItemValues":
                    // A variable parent based on an attribute defaults ItemValues to that
                    // attribute. An attribute parent gets no default.
                    if (this.Parent is VariableNode)
                    {
                        VariableNode varNode = this.Parent as VariableNode;
                        if (varNode.IsBasedOnAttribute())
                        {
                            value = new Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference(varNode.BasedOn.ObjKey);
                            return true;
                        }
                        else
                        {
                            value = null;
                            return true;
                        }
                    }
                    else
                    {
                        value = null;
                        return true;
                    }
                // Picks the first leaf SDT item whose type equals the parent's data type. Example:
                // parent NUMERIC with items Id NUMERIC and Name CHARACTER gives "Id".
                case "DataProviderItemValues":
                    dp = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dp != null)
                    {
                        // The parent is cast to BaseDesignerNode, and GetDataType throws if it is
                        // neither an attribute nor a variable node.
                        value = GetFirstSDTItemByType(dp, GetDataType((BaseDesignerNode)this.Parent));
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                // The default description is the first CHARACTER leaf item. VARCHAR and
                // LONGVARCHAR items are not picked, although validation accepts them.
                case "DataProviderItemDescriptions":
                    dp = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dp != null)
                    {
                        value = GetFirstSDTItemByType(dp, eDBType.CHARACTER);
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                default:
                    // The message is formatted with the property name and this node's Path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns the name of the first matching item in the order GetItems yields them, or null
        /// when there is no output SDT or no match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            if (sdt == null)
                return null;
            foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>())
            {
                // Only items whose IsLeafItem is true are compared by type.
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
        /// A variable without BasedOn falls back to NUMERIC. An attribute node's attribute is
        /// resolved and its Type is read directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                VariableNode varNode = node as VariableNode;
                if (varNode.BasedOn != null)
                    return ((ITypedObject)varNode.BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
                else
                    return eDBType.NUMERIC;
            }

            // Reached only for parents that are neither AttributeNode nor VariableNode.
            throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }
        #endregion

        #region IVariablesGenerator
        /// <summary>
        /// The iterator yields at most one variable and runs only when the result is enumerated.
        /// That happens for dynamic controls inside an AdvancedFilters ancestor that read from a
        /// set data provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if ((ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox) &&
                GetParent<AdvancedFilters>() != null && DataSourceFrom == DataSourceFrom_Enum.DataProvider && DataProvider != null)
            {
                // The data provider is resolved from the model twice, once for its OutputSDT and
                // once for OutputCollection.
                SDT sdt = ((DataProvider)(DataProvider.GetKBObject(FormDesignerPart.Model))).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                bool isCollection = ((DataProvider)(DataProvider.GetKBObject(FormDesignerPart.Model))).GetPropertyValue<bool>("OutputCollection");
                Variable variable = new Variable(varPart);
                // A collection output gets a variable defined on the whole SDT. Otherwise the
                // variable is defined on the SDT level named by the root's CollectionItemName.
                if (isCollection)
                {
                    CommonHelpers.DefineVariableOnSDT(variable, sdt);
                }
                else
                {
                    string sdtCollectionName = sdt.SDTStructure.Root.CollectionItemName;
                    CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdtCollectionName);
                }
                // The tag matches the name in the class's VariableDef attribute, which links the
                // variable to that definition.
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }
        }

        #endregion
             
        #region Help methods
        //==============================================================================================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier that does not depend on the node's state.
            return 20028;
        }
        //==============================================================================================

        #endregion Help methods
    }
}
