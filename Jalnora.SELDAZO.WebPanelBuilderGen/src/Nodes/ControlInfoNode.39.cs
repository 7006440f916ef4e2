/*
 * Stores how a parent attribute or variable is shown as an input control in a form designer, and
 * turns those settings into a flat property dictionary for generation. Each setting lives in the
 * node's property bag under its own name. IsVisibleProperty, IsValid and GetDefaultValue switch on
 * those same names to hide, check and prefill settings as ControlType, Suggest, InputType,
 * DataSourceFrom and EmptyItem change. GetControlInfoProperties picks one Set…ControlInfo method
 * by ControlType, and each writes its own set of keys. InternalValidateData checks that a
 * data-provider source resolves to an output SDT holding suitable value and description fields.
 * GetVariables then yields a variable typed on that SDT for dynamic boxes under advanced filters.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Admin;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GeneratorServices;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Designer node that holds the control settings of its parent node; GetTypedObject and
    /// GetDataType accept only a VariableNode or AttributeNode parent and throw for any other kind.
    /// The NodeDefinition attribute names ControlType as the image property. The VariableDef
    /// attribute declares the public variable that GetVariables yields under the
    /// DataProviderSdtItem key.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Public, "DP_SDT_ITEM_{InternalName}", true)]
    public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
    {
        #region Properties

        /// <summary>
        /// Chooses which Set…ControlInfo method GetControlInfoProperties runs, and it is the first
        /// value read by almost every case of IsVisibleProperty and IsValid. Its declared default
        /// is Edit.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), Description("")]
        [DefaultValue(ATT.ControlType_Enum.Edit)]
        public LanviRaControlType_Enum ControlType
        {
            // Every property reads and writes the node's property bag under its own name.
            // IsVisibleProperty, IsValid and GetDefaultValue switch on these same strings, so
            // renaming a key here means renaming the matching case as well, or those methods throw
            // for the new name.
            get { return this.GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }


        /// <summary>
        /// IsVisibleProperty shows this only for Edit controls. Any value other than NotSpecified
        /// shows SuggestMaxItems, FilterOperator, CaseSensitive and SortDescriptions, and it makes
        /// ItemValues required. SetEditControlInfo writes it under EditAutocomplete.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.Suggest_Enum.NotSpecified)]
        public ATT.Suggest_Enum Suggest
        {
            get { return this.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Has no visibility resolver, so it is never hidden. Every branch of
        /// GetControlInfoProperties except Switch writes it under the same key.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [DefaultValue(false)]
        public bool NotifyContextChange
        {
            get { return this.GetPropertyValue<bool>("NotifyContextChange"); }
            set { this.SetPropertyValue("NotifyContextChange", value); }
        }


        /// <summary>
        /// Shown only for Edit controls. A value of Descriptions makes ItemValues and
        /// ItemDescriptions visible and required for an Edit. It also brings an Edit into the
        /// data-provider checks of InternalValidateData.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return this.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for dynamic combo and list boxes. Attributes uses ItemValues,
        /// ItemDescriptions, Conditions and InstantiatedAttributes. DataProvider uses DataProvider,
        /// Parameters and the two DataProviderItem… field names instead.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return this.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// KBObjectReferenceToDataProvider and GetVariables resolve this reference against
        /// FormDesignerPart.Model. Its output SDT supplies the field names that IsValid,
        /// GetDefaultValue and InternalValidateData work with.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Visible under the same rule as DataProvider. The dynamic branches copy its Data under
        /// DataProviderParameters whenever it is not null.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return this.GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// GetDefaultValue prefills this with the parent variable's based-on attribute. On output
        /// only a reference whose BasedOn is Specified is used, and it is written as the name of
        /// the object found by its ObjKey rather than as the reference itself.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemValues
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// For an Edit, visibility and validity depend only on InputType being Descriptions, not on
        /// Suggest. For dynamic boxes it is required unless the source is DataProvider.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of a field in the data provider's output SDT, not an object reference.
        /// The default is the first leaf SDT item whose type equals the parent node's data type.
        /// IsValid only checks that the name exists, while InternalValidateData also rejects an
        /// empty value.
        /// </summary>
        [NodePropertyDefinition, DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues"), Category("Control Info")]
        public string DataProviderItemValues
        {
            get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the first leaf SDT item of type CHARACTER. InternalValidateData also
        /// accepts VARCHAR and LONGVARCHAR items, so a description field of those types has to be
        /// chosen by hand.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Written under ControlSortDescription by the Edit branch and both dynamic branches. It is
        /// visible for dynamic boxes and for Edits with a Suggest mode.
        /// </summary>
        [NodePropertyDefinition, DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        [Category("Control Info")]
        public bool SortDescriptions
        {
            get { return this.GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Written as its integer value by the Edit branch and both dynamic branches, although
        /// IsVisibleProperty shows it only for Edits with a Suggest mode.
        /// </summary>
        [NodePropertyDefinition, DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return this.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Written by the Edit and DynamicListBox branches; the DynamicComboBox branch does not
        /// write it.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        public bool CaseSensitive
        {
            get { return this.GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Only the Edit branch writes this, under the key MaxItems. The default is 5.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [DefaultValue(5), Category("Control Info")]
        public int SuggestMaxItems
        {
            get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Visible for static and dynamic combo boxes and list boxes and for radio buttons. Those
        /// branches always write it under AddEmptyItem. It also gates the visibility of
        /// EmptyItemText.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        public bool EmptyItem
        {
            get { return this.GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Hidden while EmptyItem is false. The ComboBox, ListBox and RadioButton branches write it
        /// only when EmptyItem is true, but both dynamic branches write it unconditionally.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [DefaultValue("GX_EmptyItemText")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return this.GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }
        
        /// <summary>
        /// Shown only for CheckBox controls, and written only when it is not null.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            get { return this.GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }


        /// <summary>
        /// Shown only for Switch controls. A non-empty value is not written as a key of its own; it
        /// goes into the WebUserControlProperties string under the name CheckedValue.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), Description("Checked Value")]
        public string SwitchCheckedValue
        {
            get { return this.GetPropertyValue<string>("SwitchCheckedValue"); }
            set { this.SetPropertyValue("SwitchCheckedValue", value); }
        }


        /// <summary>
        /// Shown only for Switch controls, and packed into WebUserControlProperties under the name
        /// UncheckedValue when it is not empty.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), Description("Unchecked Value")]
        public string SwitchUncheckedValue
        {
            get { return this.GetPropertyValue<string>("SwitchUncheckedValue"); }
            set { this.SetPropertyValue("SwitchUncheckedValue", value); }
        }

        /// <summary>
        /// Shown only for CheckBox controls. IsValid rejects a null or empty value for a CheckBox,
        /// and SetCheckBoxControlInfo writes it under ControlCheckValue.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            get { return this.GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Follows the same rule as CheckedValue, and is written under ControlUnCheckValue.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            get { return this.GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for RadioButton controls and written as its integer under ControlDirection.
        /// The declared default is taken from SDTITEM's direction enum.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return this.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Its Data is written under ControlWhere. The Edit and DynamicListBox branches skip it
        /// when Data is blank after trimming. DynamicComboBox writes it whenever Conditions is not
        /// null, blank or not. Visible for dynamic boxes with an Attributes source and for Edits
        /// with a Suggest mode or Descriptions input.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Its Data is written under ControlRestrictedBy whenever it is not null. Visibility
        /// follows the same rule as Conditions.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }


        /// <summary>
        /// Static item list for ComboBox, ListBox and RadioButton controls. It is written as text
        /// produced by the TypeDescriptor converter for its runtime type.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set 
            {
                this.SetPropertyValue("Values", value); 
            }
        }
        #endregion

        /// <summary>
        /// Adds the generator keys for the current ControlType to the caller's dictionary.
        /// Dictionary.Add throws on a key that is already present, so the dictionary must not
        /// already hold any key the chosen branch writes. A ControlType with no case below adds
        /// nothing. Most branches write ControlType as the enum's integer; Switch writes the text
        /// "Switch".
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            // The helpers take the dictionary by ref but only add to it, so the caller's own
            // instance is filled. Example: a ListBox with EmptyItem false adds ControlType,
            // AddEmptyItem=false and NotifyContextChange, plus ControlValues when Values is set.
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
        /// Builds one string wrapped in &lt;Properties&gt;…&lt;/Properties&gt; from whichever
        /// switch values are non-empty. When both are empty the builder stays null and no
        /// WebUserControlProperties key is added. Example: SwitchCheckedValue "Y" with an empty
        /// SwitchUncheckedValue gives "&lt;Properties&gt;", then
        /// GetPropertyObjectString("CheckedValue", "Y"), then "&lt;/Properties&gt;".
        /// </summary>
        private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder stringBuilder;
            stringBuilder = null;
            properties.Add("ControlType", "Switch");
            if ((!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue)))
            {
                stringBuilder = new StringBuilder();
                stringBuilder.Append("<Properties>");
                if (!string.IsNullOrEmpty(SwitchCheckedValue))
                {
                    stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
                }
                if (!string.IsNullOrEmpty(SwitchUncheckedValue))
                {
                    stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
                }
                stringBuilder.Append("</Properties>");
            }
            if ((stringBuilder != null))
            {
                properties.Add("WebUserControlProperties", stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Writes the same keys as SetComboBoxControlInfo; the only difference is the integer
        /// written for ControlType.
        /// </summary>
        private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            if ((this.Values != null))
            {
                // The converter is looked up for the value's runtime type, so the text format is
                // set by the converter that type registers.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Writes the attribute keys and the data-provider keys whenever their values are present,
        /// whatever DataSourceFrom says. Values left over from the other source are therefore
        /// written too.
        /// </summary>
        private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            properties.Add("InputType", ((int)(this.InputType)));
            // DataSourceFrom is written as text. Any value other than Attributes or DataProvider
            // adds no DataSourceFrom key.
            if ((this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes))
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if ((this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider))
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if ((this.DataProvider != null))
            {
                // Stores the reference object itself, not its name.
                properties.Add("DataProvider", this.DataProvider);
            }
            if ((this.Parameters != null))
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            if ((this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Specified))
            {
                // Resolves the referenced object in the form's model and stores only its name.
                // References whose BasedOn is not Specified are skipped.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }
            if ((this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Specified))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            // Blank conditions are skipped: Data of "  " trims to empty and adds no ControlWhere
            // key.
            if ((this.Conditions != null && !this.Conditions.Data.Trim().Equals(string.Empty)))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if ((this.InstantiatedAttributes != null))
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            if ((this.DataProviderItemValues != null))
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }
            if ((this.DataProviderItemDescriptions != null))
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }
            // These keys are written on every call, including EmptyItemText even when EmptyItem is
            // false.
            properties.Add("FilterOperator", ((int)(this.FilterOperator)));
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Mirrors SetDynamicListBoxControlInfo with two differences: it writes no CaseSensitive
        /// key, and it writes ControlWhere whenever Conditions is not null, even if its Data is
        /// blank.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            properties.Add("InputType", ((int)(this.InputType)));
            if ((this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes))
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if ((this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider))
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            if ((this.DataProvider != null))
            {
                properties.Add("DataProvider", this.DataProvider);
            }
            if ((this.Parameters != null))
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            if ((this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Specified))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }
            if ((this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Specified))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            if ((this.DataProviderItemValues != null))
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }
            if ((this.DataProviderItemDescriptions != null))
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }
            if ((this.Conditions != null))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if ((this.InstantiatedAttributes != null))
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", ((int)(this.FilterOperator)));
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// EmptyItemText is added only when EmptyItem is true, while AddEmptyItem is written either
        /// way.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            if ((this.Values != null))
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// CheckedValue and UncheckValue are always written, even when null. Requiring them for a
        /// CheckBox is left to IsValid.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            if ((this.ControlTitle != null))
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        /// <summary>
        /// Writes the same item keys as the static combo and list boxes, plus ControlDirection.
        /// Unlike those, it adds the empty-item keys after NotifyContextChange.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            if ((this.Values != null))
            {
                properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
            properties.Add("ControlDirection", ((int)(this.RadioDirection)));
            properties.Add("NotifyContextChange", this.NotifyContextChange);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Suggest goes under EditAutocomplete and SuggestMaxItems under MaxItems. These keys are
        /// written even when Suggest is NotSpecified and the designer hides them.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", ((int)(this.ControlType)));
            properties.Add("EditAutocomplete", ((int)(this.Suggest)));
            properties.Add("InputType", ((int)(this.InputType)));
            if ((this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Specified))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }
            if ((this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Specified))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }
            if ((this.Conditions != null && !this.Conditions.Data.Trim().Equals(string.Empty)))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if ((this.InstantiatedAttributes != null))
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", ((int)(this.FilterOperator)));
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
            properties.Add("NotifyContextChange", this.NotifyContextChange);
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Decides whether the designer shows a property, reading the current settings mostly from
        /// propertyBag. Only the names listed here are handled. Any other name throws
        /// WebPanelDesignerException with the name and this node's Path, so a new property given a
        /// visibility resolver needs a case here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "InputType":
                case "Suggest":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit);
                case "ControlTitle":
                case "CheckedValue":
                case "UncheckValue":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox);
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                    // These two cases read ControlType through LanviRaControlType_Enum, the type
                    // of the ControlType property. The other cases read it through
                    // ATT.ControlType_Enum.
                    return (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch);
                case "RadioDirection":
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton);
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    // The suggest settings need both an Edit and a Suggest mode other than
                    // NotSpecified.
                    return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
                                && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSpecified);
                case "SortDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // Example: an Edit whose Suggest is NotSpecified hides SortDescriptions,
                        // while any dynamic box shows it whatever its Suggest value.
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox
                                   || controlType == ATT.ControlType_Enum.DynamicListBox
                                   || (controlType == ATT.ControlType_Enum.Edit
                                       && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSpecified));
                    }
                case "Conditions":
                case "InstantiatedAttributes":
                    {
                        // Only ControlType comes from propertyBag here. DataSourceFrom, Suggest
                        // and InputType are read from this node's own properties.
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox))
                        {
                            return (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes);
                        }
                        if ((controlType == ATT.ControlType_Enum.Edit))
                        {
                            return (this.Suggest != ATT.Suggest_Enum.NotSpecified || this.InputType == ATT.InputType_Enum.Descriptions);
                        }
                        return false;
                    }
                case "ItemDescriptions":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // For an Edit, descriptions depend only on InputType being Descriptions.
                        if ((controlType == ATT.ControlType_Enum.Edit))
                        {
                            return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
                        }
                        if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox))
                        {
                            return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                        }
                        return false;
                    }
                case "ItemValues":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if ((controlType == ATT.ControlType_Enum.Edit))
                        {
                            // Example: an Edit with Suggest NotSpecified but InputType
                            // Descriptions still shows ItemValues.
                            return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSpecified
                                       || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
                        }
                        if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox))
                        {
                            // Dynamic boxes show the attribute pickers for any source other than
                            // DataProvider.
                            return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                        }
                        return false;
                    }
                case "DataProvider":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "Parameters":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // The data-provider settings appear only for dynamic boxes whose source is
                        // DataProvider. For dynamic boxes this is exactly the opposite of the
                        // attribute-picker rule above.
                        return ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
                                   && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "DataSourceFrom":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox);
                    }
                case "EmptyItem":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox
                                   || controlType == ATT.ControlType_Enum.DynamicListBox
                                   || controlType == ATT.ControlType_Enum.ComboBox
                                   || controlType == ATT.ControlType_Enum.ListBox
                                   || controlType == ATT.ControlType_Enum.RadioButton);
                    }
                case "EmptyItemText":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        // EmptyItem false hides the text before the control type is even checked.
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        {
                            return false;
                        }
                        return (controlType == ATT.ControlType_Enum.DynamicComboBox
                                   || controlType == ATT.ControlType_Enum.DynamicListBox
                                   || controlType == ATT.ControlType_Enum.ComboBox
                                   || controlType == ATT.ControlType_Enum.ListBox
                                   || controlType == ATT.ControlType_Enum.RadioButton);
                    }
                case "Values":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        return (controlType == ATT.ControlType_Enum.ComboBox
                                   || controlType == ATT.ControlType_Enum.ListBox
                                   || controlType == ATT.ControlType_Enum.RadioButton);
                    }
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region INodeValidProperty Membres

        /// <summary>
        /// Checks a proposed value against the other current settings in propertyBag. It returns
        /// true whenever the rule for the current combination does not apply. Names without a case
        /// throw WebPanelDesignerException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        if ((controlType == ATT.ControlType_Enum.CheckBox))
                        {
                            // value as string turns a non-string value into null, so it counts as
                            // empty and is rejected.
                            return !string.IsNullOrEmpty(value as string);
                        }
                        return true;
                    }
                case "ItemValues":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if ((controlType == ATT.ControlType_Enum.Edit))
                        {
                            if ((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSpecified
                                    || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions))
                            {
                                // Example: an Edit with Suggest NotSpecified and InputType other
                                // than Descriptions accepts null. With Suggest set, a null value
                                // is rejected.
                                return value != null;
                            }
                            return true;
                        }
                        if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox))
                        {
                            // A dynamic box needs an ItemValues reference unless its source is
                            // DataProvider.
                            return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null);
                        }
                        return true;
                    }
                case "ItemDescriptions":
                    {
                        controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if ((controlType == ATT.ControlType_Enum.Edit))
                        {
                            // For an Edit, a null description reference is rejected only when
                            // InputType is Descriptions.
                            return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions || value != null);
                        }
                        if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox))
                        {
                            return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null);
                        }
                        return true;
                    }
                case "DataProviderItemValues":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // Only a given name is checked, and only for a DataProvider source. Empty
                        // values and description types are left to InternalValidateData.
                        if ((dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null))
                        {
                            // If the DataProvider setting is empty or does not resolve to a data
                            // provider, SDTDataProviderContainsItem receives null and accepts the
                            // value.
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                        }
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if ((dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null))
                        {
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                        }
                        return true;
                    }
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure. Each failure adds one
        /// OutputError positioned at this node, and the result is false if any check failed.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result;
            result = true;
            if ((this.ControlType == LanviRaControlType_Enum.Switch))
            {
                WebFormNode rootNode;
                rootNode = this.FormDesignerPart.RootElement as WebFormNode;
                // A Switch is accepted only when the root WebFormNode uses the Responsive
                // generator.
                if ((rootNode.WebFormGenerator != WebFormGenerators_Enum.Responsive))
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    result = false;
                }
            }
            // The data-provider checks also cover an Edit with InputType Descriptions, so for an
            // Edit the stored DataSourceFrom still decides whether they run.
            if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox
                        || this.ControlType == LanviRaControlType_Enum.DynamicListBox
                        || (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions)))
            {
                if ((this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider))
                {
                    if ((this.DataProvider == null))
                    {
                        output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        result = false;
                    }
                    else
                    {
                        DataProvider lObjDataProvider;
                        // The data provider is resolved in the form's model, and its output SDT is
                        // then resolved in the data provider's own model.
                        lObjDataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
                        SDT lObjSDT;
                        lObjSDT = lObjDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(lObjDataProvider.Model) as SDT;
                        if ((lObjSDT == null))
                        {
                            output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, lObjDataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            result = false;
                        }
                        else
                        {
                            // Field names are matched case-insensitively against the SDT root's
                            // Items only; "code" matches an item named Code. The description field
                            // is checked afterwards on its own, so problems with both fields can
                            // be reported together.
                            string dpItemValue = this.DataProviderItemValues;
                            if (string.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                                result = false;
                            }
                            else if (!(lObjSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, System.StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                            {
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, lObjDataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                                result = false;
                            }

                            string dpItemDescription = this.DataProviderItemDescriptions;
                            if (string.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                                result = false;
                            }
                            else
                            {
                                SDTItem lObjSDTItem;
                                lObjSDTItem = lObjSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, System.StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                if ((lObjSDTItem == null))
                                {
                                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, lObjDataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                                    result = false;
                                }
                                else if ((lObjSDTItem.Type != eDBType.CHARACTER
                                            && lObjSDTItem.Type != eDBType.LONGVARCHAR
                                            && lObjSDTItem.Type != eDBType.VARCHAR))
                                {
                                    // Descriptions must be CHARACTER, VARCHAR or LONGVARCHAR. A
                                    // NUMERIC item, for example, is reported with
                                    // DataProviderItemDescriptionMustBeString.
                                    output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                                    result = false;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up the value's text with GetItem on the output SDT's root. A null data provider
        /// counts as a match, so IsValid accepts a field name before any provider is set.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if ((dataProvider == null))
            {
                return true;
            }
            else
            {
                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                return outputSdt.SDTStructure.Root.GetItem(value.ToString()) != null;
            }
        }

        /// <summary>
        /// Returns null for a null reference, and also for a reference that does not resolve to a
        /// DataProvider in the form's model.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            return (objectReference == null ? null : objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider);
        }

        #endregion

        #region IGetTypedObject Members

        /// <summary>
        /// Supplies the type source from the parent node: a VariableNode's BasedOn object or an
        /// AttributeNode's attribute, both resolved in the form's model. It returns null when those
        /// are unset, and any other parent throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITypedObject GetTypedObject()
        {
            if ((this.Parent is VariableNode))
            {
                VariableNode variableNode = this.Parent as VariableNode;
                if ((variableNode.BasedOn != null))
                {
                    return KBObject.Get(this.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
                }
                return null;
            }
            else if ((this.Parent is AttributeNode))
            {
                AttributeNode attributeNode = this.Parent as AttributeNode;
                if ((attributeNode.Attribute != null))
                {
                    return attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }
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
        /// Computes defaults for ItemValues and the two DataProviderItem… properties. For these it
        /// always returns true, even when value is null. Any other name throws
        /// WebPanelDesignerException with the name and this node's Path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        value = null;
                        // Only a variable based on an attribute gets a default, and it becomes a
                        // new reference to that same object key.
                        if ((this.Parent is VariableNode) && (this.Parent as VariableNode).IsBasedOnAttribute())
                        {
                            VariableNode variableNode = this.Parent as VariableNode;
                            value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                        }
                        return true;
                    }
                case "DataProviderItemValues":
                    {
                        var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        if (dataProvider != null)
                        {
                            // The value field defaults to the first leaf SDT item matching the
                            // parent's data type. Example: a NUMERIC parent attribute and leaf
                            // items Id (NUMERIC) and Name (CHARACTER) give Id here and Name for
                            // the description default.
                            value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
                        }
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        if (dataProvider != null)
                        {
                            value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                        }
                        return true;
                    }
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Walks the output SDT items from GetItems&lt;SDTItem&gt;() in order and returns the name
        /// of the first leaf with exactly the given type. It returns null when none matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
            foreach (SDTItem sdtItem in outputSdt.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (sdtItem.IsLeafItem && sdtItem.Type == type)
                {
                    return sdtItem.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the data type of the node that owns this ControlInfo. An attribute gives its own
        /// type, a variable gives its BasedOn type, and a variable with no BasedOn gives NUMERIC.
        /// Any other node kind throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if ((node is AttributeNode))
            {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            if (!(node is VariableNode))
            {
                throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
            VariableNode variableNode;
            variableNode = node as VariableNode;
            if ((variableNode.BasedOn == null))
            {
                return eDBType.NUMERIC;
            }
            return variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
        }

        #endregion

        #region Interface IVariablesGenerator

        ///<summary>
        ///Return the list of variables definied by the node
        ///</summary>
        ///<param name="varPart">VariablesPart for the webpanel object </param> 
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Yields at most one variable, and only for a dynamic combo or list box that has an
            // AdvancedFilters ancestor and a DataProvider source. Because this is an iterator,
            // none of it runs until the result is enumerated.
            if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox)
                && this.GetParent<AdvancedFilters>() != null
                && this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                KBModel model = this.FormDesignerPart.Model;
                KBObject lObjDataProvider = this.DataProvider.GetKBObject(model);
                Jalnora.Genexus.Common.Objects.SDT lObjSdt;
                lObjSdt = lObjDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool outputCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
                Jalnora.Genexus.Common.Variable lObjVar;
                lObjVar = new Jalnora.Genexus.Common.Variable(varPart);
                // A collection output defines the variable on the SDT itself. Otherwise it is
                // defined on the SDT level named by the root's CollectionItemName.
                if (outputCollection)
                {
                    CommonHelpers.DefineVariableOnSDT(lObjVar, lObjSdt);
                }
                else
                {
                    string leveItemName;
                    leveItemName = lObjSdt.SDTStructure.Root.CollectionItemName;
                    CommonHelpers.DefineVariableOnSDTLevel(lObjVar, lObjSdt, leveItemName);
                }
                // The key DataProviderSdtItem matches the class's VariableDef attribute, whose
                // name pattern is DP_SDT_ITEM_{InternalName}.
                yield return new FormVariable(lObjVar, "DataProviderSdtItem");
            }
		}

		#endregion

        #region override GetHelpPageId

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
