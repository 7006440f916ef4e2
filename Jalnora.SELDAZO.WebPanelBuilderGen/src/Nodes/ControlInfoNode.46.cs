/*
 * Holds the control settings of one form field in a web panel designer and turns them into the
 * control properties the generator emits. Every setting is stored in the node's property bag under
 * its own name; the resolver attributes on each property name the settings that the designer
 * passes to IsVisibleProperty, IsValid and GetDefaultValue. At generation time
 * GetControlInfoProperties picks one Set*ControlInfo helper by ControlType, and that helper fills
 * a shared dictionary. InternalValidateData reports warnings for switch and data provider setups,
 * and GetVariables can add one data provider variable. Type information comes from the parent
 * node, which must be an AttributeNode or a VariableNode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.Udm.Framework;
using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Helpers.IO;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using VariablesGenexus = Jalnora.Genexus.Common.Variable;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using EnumsGeneratedTypes = Jalnora.SELDAZO.ObjectDesigner.Generator.Types;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Categories;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    /// <summary>
    /// VariableDef declares the "DataProviderSdtItem" variable, local to the event, named
    /// DP_SDT_ITEM_ followed by the internal name. GetVariables yields its FormVariable under that
    /// same key, so the two strings must stay equal.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo",	typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.LocalToEvent, "DP_SDT_ITEM_{InternalName}", true)]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
    {
        #region Properties

        /// <summary>
        /// The generator switch, the visible resolvers and the valid resolvers all branch on this
        /// value, so a change here can show, hide, require or stop emitting most of the other
        /// settings.
        /// </summary>
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        [NodePropertyDefinition()]
        [Description("")]
        [Category("Control Info")]
        public LanviRaControlType_Enum ControlType
        {
            // Each property reads and writes the bag by a literal name. That name must match the
            // case labels in IsVisibleProperty, IsValid and GetDefaultValue and the names listed
            // in the resolver attributes, or those lookups miss it.
            get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Shown only for Edit. Any value other than No makes ItemValues visible and required, and
        /// also shows SortDescriptions, FilterOperator, CaseSensitive and SuggestMaxItems.
        /// SetEditControlInfo emits it as "EditAutocomplete", cast to int.
        /// </summary>
        [DefaultValue(ATT.Suggest_Enum.No)]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Has no visible resolver, so it is always shown. Every Set*ControlInfo helper except the
        /// switch one copies it into the output.
        /// </summary>
        [DefaultValue(false)]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        public bool NotifyContextChange
        {
            get { return GetPropertyValue<bool>("NotifyContextChange"); }
            set { this.SetPropertyValue("NotifyContextChange", value); }
        }

        /// <summary>
        /// Shown only for Edit. The Descriptions value makes ItemDescriptions visible and required,
        /// and also brings Edit into the data provider checks of InternalValidateData.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for dynamic combo and list boxes. It selects the item source: Attributes uses
        /// ItemValues, ItemDescriptions, Conditions and InstantiatedAttributes, while DataProvider
        /// uses the DataProvider and DataProviderItem* settings.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The reference settings limit the choice to DataProvider objects. The setting is visible
        /// only when the control is dynamic and DataSourceFrom is DataProvider, and
        /// DataProviderItemValues/Descriptions name items of this provider's output SDT.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Emitted by the dynamic helpers as "DataProviderParameters", using its Data text.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// The default resolver is tied to parent changes. GetDefaultValue fills it from a parent
        /// variable that is based on an attribute. The generators emit it only when it is based on
        /// an Attribute, and they do so by resolving its object key to that KB object's name.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// For Edit it is visible and required only when InputType is Descriptions. For dynamic
        /// controls it is visible and required unless the source is DataProvider. Like ItemValues,
        /// it is emitted only when based on an Attribute.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// A plain item name inside the data provider's output SDT. Its default is the first leaf
        /// item whose type equals the parent field's data type, and IsValid rejects names that the
        /// SDT root cannot find.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Defaults to the first CHARACTER leaf item of the output SDT. InternalValidateData also
        /// accepts VARCHAR and LONGVARCHAR items, but warns on any other type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is emitted as "ControlSortDescription" for Edit and for both
        /// dynamic controls.
        /// </summary>
        [DefaultValue(true)]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Has no DefaultValue. Edit and both dynamic helpers emit it cast to int, even though it
        /// is visible only for Edit with suggest.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Emitted for Edit and DynamicListBox but not by SetDynamicComboBoxControlInfo.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5. Only SetEditControlInfo emits it, under the key "MaxItems".
        /// </summary>
        [DefaultValue(5)]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Combo, list and radio controls emit their EmptyItemText only when this is true. Both
        /// dynamic helpers emit the text whatever this flag holds.
        /// </summary>
        [DefaultValue(false)]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Visible only when EmptyItem is true and the control type offers an empty item. The
        /// default is the literal "GX_EmptyItemText".
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [DefaultValue("GX_EmptyItemText")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown only for CheckBox, and emitted only when it is not null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// Written as "CheckedValue" inside the Properties block that SetSwitchControlInfo builds.
        /// Both switch values are shown only when ControlType is Switch.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [Description("Checked Value")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string SwitchCheckedValue
        {
            get { return GetPropertyValue<string>("SwitchCheckedValue"); }
            set { this.SetPropertyValue("SwitchCheckedValue", value); }
        }

        /// <summary>
        /// Written as "UncheckedValue" inside the same Properties block. It can be emitted even
        /// when SwitchCheckedValue is empty.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Description("Unchecked Value")]
        public string SwitchUncheckedValue
        {
            get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { this.SetPropertyValue("SwitchUncheckedValue", value); }
        }

        /// <summary>
        /// IsValid requires it to be a non-empty string for CheckBox. The checkbox helper emits it
        /// as "ControlCheckValue" even when it is null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Validated the same way as CheckedValue, and emitted as "ControlUnCheckValue".
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for RadioButton and emitted as "ControlDirection", cast to int.
        /// </summary>
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Emitted as "ControlWhere". The Edit and dynamic list box helpers skip it when its Data
        /// is blank after trimming, while the dynamic combo box helper emits it whenever it is not
        /// null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Emitted as "ControlRestrictedBy" from its Data, whenever it is not null.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// The fixed item list for ListBox, ComboBox and RadioButton. The helpers serialize it with
        /// the TypeDescriptor converter registered for its type.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }
        #endregion

        #region Generator Functions

        /// <summary>
        /// Entry point for the generator: it adds this control's entries to the caller's
        /// dictionary. Dictionary.Add throws on a key that is already present, so the dictionary
        /// must not already contain any of the keys the chosen helper writes. A ControlType outside
        /// the eight cases adds nothing.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            switch(this.ControlType)
            {
                case LanviRaControlType_Enum.Edit:
                    this.SetEditControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.DynamicListBox:
                    this.SetDynamicListBoxControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.ListBox:
                    this.SetListBoxControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo(ref properties);
                    return;
                case LanviRaControlType_Enum.Switch:
                    this.SetSwitchControlInfo(ref properties);
                    return;
            }
        }

        /// <summary>
        /// Unlike the other helpers, this writes ControlType as the string "Switch" and not as an
        /// int. Both values go into one XML text under "WebUserControlProperties": with both set,
        /// the text is &lt;Properties&gt;, the CheckedValue entry, the UncheckedValue entry, then
        /// &lt;/Properties&gt;. With both empty the builder stays null and the key is left out.
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder propertiesBuilder = null;

            properties.Add("ControlType", "Switch");

            if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
            {
                // The checked value comes first. The unchecked value is appended inside the same
                // block only when it is also set.
                propertiesBuilder = new StringBuilder();
                propertiesBuilder.Append("<Properties>");
                propertiesBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));

                if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
                {
                    propertiesBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
                }
                propertiesBuilder.Append("</Properties>");
            }
            else if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
            {
                // Only the unchecked value is set, so the block holds a single entry.
                propertiesBuilder = new StringBuilder();
                propertiesBuilder.Append("<Properties>");
                propertiesBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
                propertiesBuilder.Append("</Properties>");
            }

            // A null builder means neither value was set, so the key is not added at all rather
            // than given an empty block.
            if (propertiesBuilder != null)
                properties.Add("WebUserControlProperties", propertiesBuilder.ToString());
        }

        /// <summary>
        /// Static list box: the items come from Values, and EmptyItemText is written only when
        /// EmptyItem is on. Its output keys are the same as the combo box helper's.
        /// </summary>
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem) 
				properties.Add("EmptyItemText", this.EmptyItemText);

			properties.Add("NotifyContextChange", this.NotifyContextChange);

            // With no Values set, the key is left out entirely instead of being serialized as
            // empty.
            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        /// <summary>
        /// Emits the attribute-source keys and the data-provider keys together, each one when its
        /// own setting is non-null. It does not choose one set by DataSourceFrom, so settings left
        /// over from the other source still reach the output.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);

            // Only the two known sources map to a string. Any other enum value leaves
            // "DataSourceFrom" out.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            // Assumes the object key resolves in the form's model, since .Name is read straight
            // from the KBObject.Get result.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            // Trim runs on Conditions.Data, so Data must not be null once Conditions is set.
            // Whitespace-only conditions are dropped.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy",  this.InstantiatedAttributes.Data);

            // The check is for null only, so an empty string is still emitted as a field
            // specifier.
            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            // These last keys are written on every call. EmptyItemText is included even when
            // EmptyItem is false.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Same as the dynamic list box helper except that CaseSensitive is not written and
        /// Conditions is emitted without the blank check.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            // No Trim check here, so a blank condition is emitted as an empty "ControlWhere".
            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);		
        }

        /// <summary>
        /// Same keys and rules as the list box helper; only the ControlType number differs.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);

			properties.Add("NotifyContextChange", this.NotifyContextChange);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
        }

        /// <summary>
        /// ControlCheckValue and ControlUnCheckValue are always added, even as null. IsValid is
        /// what keeps them non-empty for CheckBox.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Writes its Values and direction, and writes EmptyItemText only when EmptyItem is true.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", (int)this.ControlType);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));

            properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem) 
				properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Covers both the plain edit and the edit with suggest. The suggest keys (FilterOperator,
        /// MaxItems, ControlSortDescription, CaseSensitive) are written even when Suggest is No.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {	
            properties.Add("ControlType", (int)this.ControlType);
            properties.Add("EditAutocomplete", (int)this.Suggest);		
            properties.Add("InputType", (int)this.InputType);

            // Resolves the reference to the attribute's name, in the same way as the dynamic
            // helpers.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        #endregion

        #region INodeIsVisible members

        /// <summary>
        /// Every property that has a visible resolver must have a case here. Falling past the
        /// switch throws, so adding a resolver attribute without a case breaks the designer.
        /// ControlType is read as ATT.ControlType_Enum here, but as LanviRaControlType_Enum
        /// for the switch properties.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Shared by several cases and assigned just before each is read.
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                case "Suggest":
                    // Suggest and InputType depend only on the control being an Edit.
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
                case "InputType":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
                case "DataSourceFrom":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // DataSourceFrom matters only for the two dynamic control types.
                    return controlType == ATT.ControlType_Enum.DynamicCombobox
                        || controlType == ATT.ControlType_Enum.DynamicListBox;
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // All four data provider settings share one rule. For example, DynamicListBox
                    // with source DataProvider gives true, and DynamicCombobox with source
                    // Attributes gives false.
                    return (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // For Edit, either suggest or the Descriptions input shows ItemValues. The
                    // DataSourceFrom value read above is ignored on this branch.
                    if (controlType == ATT.ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    // Any source other than DataProvider counts as attribute based, for dynamic
                    // controls only.
                    return (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // ItemDescriptions is narrower than ItemValues for Edit: suggest alone does
                    // not show it.
                    if (controlType == ATT.ControlType_Enum.Edit)
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                    return (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                case "SortDescriptions":
                    // Sorting applies to dynamic controls always, and to Edit only while suggest
                    // is on.
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicCombobox
                        || propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.DynamicListBox
                        || (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
                            && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    // These three suggest tuning settings are visible only for an Edit with
                    // suggest on.
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // The five types that have an item list can offer an empty item; Edit,
                    // CheckBox and Switch cannot.
                    return controlType == ATT.ControlType_Enum.DynamicCombobox
                        || controlType == ATT.ControlType_Enum.DynamicListBox
                        || controlType == ATT.ControlType_Enum.ComboBox
                        || controlType == ATT.ControlType_Enum.ListBox
                        || controlType == ATT.ControlType_Enum.RadioButton;
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // The text is shown only while EmptyItem is on and the type still supports it,
                    // so switching to Edit hides it even if EmptyItem stays true.
                    return propertyBag.GetPropertyValue<bool>("EmptyItem")
                        && (controlType == ATT.ControlType_Enum.DynamicCombobox
                        || controlType == ATT.ControlType_Enum.DynamicListBox
                        || controlType == ATT.ControlType_Enum.ComboBox
                        || controlType == ATT.ControlType_Enum.ListBox
                        || controlType == ATT.ControlType_Enum.RadioButton);
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                case "SwitchCheckedValue":
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                case "SwitchUncheckedValue":
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
                case "CheckedValue":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    // DataSourceFrom, Suggest and InputType are read from the node's own
                    // properties here, not from propertyBag as ControlType is.
                    if ((controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
                        && this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                        return true;
                    if (controlType == ATT.ControlType_Enum.Edit)
                        return this.Suggest != ATT.Suggest_Enum.No || this.InputType == ATT.InputType_Enum.Descriptions;
                    return false;
                case "Values":
                    // Values is shown only for the static list types: ListBox, ComboBox and
                    // RadioButton.
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.ListBox
                        || propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.ComboBox
                        || propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region INodeValid members
        /// <summary>
        /// Called for properties that carry a valid resolver. Each of the six such properties has a
        /// case below, and any other name throws, so a new resolver attribute needs a case here
        /// too.
        /// </summary>
        public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            // Assigned per case from the bag before use.
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    // A value that is not a string turns into null through the as cast, so it
                    // fails this check.
                    if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox)
                        return !string.IsNullOrEmpty(value as string);
                    return true;
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        // For Edit, ItemValues is required exactly when it is visible: with
                        // suggest on, or with the Descriptions input.
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
                    {
                        // Dynamic controls require it unless they draw from a data provider,
                        // matching the visibility rule.
                        if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                            return value != null;
                    }
                    // All other control types accept any value, including null.
                    return true;
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ATT.ControlType_Enum.Edit)
                    {
                        // For Edit, ItemDescriptions is required only with the Descriptions input.
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            return value != null;
                        return true;
                    }
                    if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
                    {
                        if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                            return value != null;
                    }
                    return true;
                case "DataProviderItemValues":
                    // Only a non-null name is checked, and only against the provider's output SDT.
                    // A null name passes here, and InternalValidateData reports it as empty.
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    return true;
                case "DataProviderItemDescriptions":
                    // Same check as for the item values, applied to the description field name.
                    if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    return true;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Collects warnings into output and returns false when any were found. Some failures
        /// return at once and others let the remaining checks run. For example, a Switch on a
        /// non-RWD form adds one warning, and then returns false at the scope check because Switch
        /// is not a data provider control.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                // Expects the form's root element to be a WebFormNode.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Warning, new FormDesignerPosition(this)));
                    isValid = false;
                }
            }

            // Only dynamic controls, or an Edit with the Descriptions input, go on to the data
            // provider checks.
            if (!(this.ControlType == LanviRaControlType_Enum.DynamicComboBox
                || this.ControlType == LanviRaControlType_Enum.DynamicListBox
                || (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions)))
                return isValid;

            // For an Edit, DataSourceFrom is hidden but still holds its stored value, Attributes
            // by default, so this normally returns here.
            if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                return isValid;

            // Without a provider nothing further can be checked, so this returns at once.
            if (this.DataProvider == null)
            {
                output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            // The provider's output type is read from its OutputSDT property. The later checks
            // compare item names against that SDT's root.
            DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            SDT outputSDT = ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
            // A provider whose output is not an SDT cannot supply items, so this returns at once.
            if (outputSDT == null)
            {
                output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            // A missing or unknown value field is recorded, but checking goes on so that the
            // description field is also reported.
            string dpItemValue = this.DataProviderItemValues;
            if (string.IsNullOrEmpty(dpItemValue))
            {
                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Warning, new FormDesignerPosition(this)));
                isValid = false;
            }
            else if (!(outputSDT.SDTStructure.Root.Items.FirstOrDefault(r => r.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
            {
                // The lookup above is case-insensitive and scans only the root's direct Items,
                // which must be SDTItem entries.
                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
                isValid = false;
            }

            // Unlike the value field, an empty description field returns at once.
            string dpItemDescription = this.DataProviderItemDescriptions;
            if (string.IsNullOrEmpty(dpItemDescription))
            {
                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            // The same case-insensitive scan over the root's direct items as for the value field,
            // keeping the match so its type can be checked.
            SDTItem item = outputSDT.SDTStructure.Root.Items.FirstOrDefault(r => r.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
            if (item == null)
            {
                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            // Descriptions must be text: CHARACTER, VARCHAR or LONGVARCHAR.
            if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
            {
                output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemValue), MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return isValid;
        }

        /// <summary>
        /// Treats a missing provider as containing the item, leaving that error to
        /// InternalValidateData. The lookup goes through Root.GetItem with the value's ToString
        /// form, not through the case-insensitive scan used in InternalValidateData.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
            string valueToSearch = value.ToString();
            return outputSDT.SDTStructure.Root.GetItem(valueToSearch) != null;
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference whose object is not a
        /// DataProvider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }
        #endregion

        #region IGetTypedObject members

        /// <summary>
        /// Type information comes from the parent: a variable's BasedOn object or an attribute
        /// node's attribute, cast to ITypedObject. If that link is not set the result is null, and
        /// any other parent type throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn != null)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                }
                else
                {
                    return null;
                }
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }
                else
                {
                    return null;
                }
            }
            throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        #endregion

        #region INodeGetDefaultValue members

        /// <summary>
        /// Handles the three properties that have a default resolver, and returns true for each
        /// with value possibly null. Any other name throws, so a new default resolver attribute
        /// needs a case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            DataProvider dataProvider;
            VariableNode varNode;
            eDBType eType;

            switch (propertyName)
            {
                case "ItemValues":
                    // Only a variable parent gives a default. An attribute parent leaves
                    // ItemValues null.
                    if (this.Parent is VariableNode)
                    {
                        varNode = this.Parent as VariableNode;
                        // The default reuses the variable's BasedOn key only when that base is an
                        // attribute.
                        if (varNode.IsBasedOnAttribute())
                            value = new BasedOnReference(varNode.BasedOn.ObjKey);
                        else
                            value = null;                        
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                case "DataProviderItemValues":
                    // The provider comes from the bag passed in, so a provider just picked in the
                    // designer is used before it is saved to the node.
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                    {
                        // Matches the parent field's type. For a parent attribute of type NUMERIC,
                        // the first NUMERIC leaf item of the output SDT becomes the default, or
                        // null if there is none.
                        eType = this.GetDataType(this.Parent);
                        value = GetFirstSDTItemByType(dataProvider, eType);
                    }
                    return true;
                case "DataProviderItemDescriptions":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                    value = null;
                    if (dataProvider != null)
                    {
                        // Looks only for CHARACTER items, although validation also accepts VARCHAR
                        // and LONGVARCHAR descriptions.
                        value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                    }
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Walks the output SDT's items in the order GetItems&lt;SDTItem&gt; returns them and
        /// returns the name of the first leaf whose type equals type exactly, or null if none
        /// matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            var items = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>();
            foreach (var item in items)
            {
                if (item.IsLeafItem && item.Type == type)
                {
                    return item.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// An attribute node gives its attribute's type. A variable gives its BasedOn object's
        /// type, or NUMERIC when it has no base. Any other node type throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            VariableNode variableNode;

            if (node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                variableNode = node as VariableNode;
            }
            else
            {
                throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }

            if (variableNode.BasedOn != null)
            {
                return (variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
            }
            else
            {
                return eDBType.NUMERIC;
            }
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// An iterator, so none of this runs until the caller enumerates it. At most one variable
        /// is yielded, and only for a dynamic control placed under AdvancedFilters that draws from
        /// a data provider.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
               this.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
               this.GetParent<AdvancedFilters>() != null &&
               this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider &&
               this.DataProvider != null)
            {
                // With a DataProvider source and no reference set, no variable is yielded.
                // InternalValidateData reports that case as a warning.
                SDT sdt = this.DataProvider.GetKBObject(this.FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

                // A provider whose OutputCollection is true gets a variable over the SDT itself.
                // Otherwise the variable is defined on the SDT level named by the root's
                // CollectionItemName.
                if (this.DataProvider.GetKBObject(this.FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection") == true)
                {
                    // The variable is tied to the given variables part and yielded under the key
                    // declared by the VariableDef attribute on the class.
                    VariablesGenexus var = new VariablesGenexus(varPart);
                    CommonHelpers.DefineVariableOnSDT(var, sdt);
                    yield return new FormVariable(var, "DataProviderSdtItem");
                    yield break;
                }
                else
                {
                    VariablesGenexus var = new VariablesGenexus(varPart);
                    CommonHelpers.DefineVariableOnSDTLevel(var, sdt, (string)sdt.SDTStructure.Root.CollectionItemName);
                    yield return new FormVariable(var, "DataProviderSdtItem");
                    yield break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
