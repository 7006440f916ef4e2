/*
 * Holds the per-control settings of a designer node that decides how its parent variable or
 * attribute is shown as an input control, and turns those settings into a flat property
 * dictionary. Each setting is a typed wrapper over the base node's property bag, keyed by a
 * string. The designer calls IsVisibleProperty, IsValid and GetDefaultValue with a property bag
 * and a property name; each method switches on that name and branches mostly on ControlType, then
 * on Suggest, InputType, DataSourceFrom and EmptyItem. The data-provider defaults and checks
 * resolve the DataProvider reference through FormDesignerPart.Model to its output SDT and look up
 * items there. SetControlInfoProperties writes ControlType first and then hands off to one
 * control-specific writer, so which keys come out depends on the selected control type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, ImageProperties="ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// The selected kind of control. Nearly every visibility, validity and default rule below
        /// branches on this value, and SetControlInfoProperties uses it to pick the writer that
        /// fills the dictionary.
        /// </summary>
        [Category("Control Info")]
        [Description("")]
        [NodePropertyDefinitionAttribute]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum ControlType
        {
            // Like every property here, the value lives in the base node's property bag under a
            // string key. That key must match the case labels in GetDefaultValue,
            // IsVisibleProperty and IsValid, because each of those methods throws for a name it
            // has no case for.
            get { return base.GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum>("ControlType"); }
            set { this.SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Defaults to False and is shown only for Edit controls. Any value other than False turns
        /// on the suggest-related settings and makes ItemValues required in IsValid. The Edit
        /// writer emits it as its integer value under EditAutocomplete.
        /// </summary>
        [DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.False)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
            set { this.SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Shown only for Edit controls. The Descriptions value makes ItemValues, ItemDescriptions,
        /// Conditions and InstantiatedAttributes visible and makes the two item settings required.
        /// Both the Edit writer and the dynamic combo writer emit it as its integer value.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
            set { this.SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for dynamic combo boxes. With Attributes, the default, items come from
        /// ItemValues and ItemDescriptions. With DataProvider they come from the DataProvider
        /// reference and the two DataProviderItem field names instead.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [NodePropertyDefinitionAttribute]
        [DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { this.SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// This reference accepts only data provider objects. GetDefaultValue and IsValid resolve
        /// it with KBObjectReferenceToDataProvider and read the provider's OutputSDT to pick or
        /// check field names.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("DataSourceFrom")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Shown under the same conditions as DataProvider. When it is not null, the dynamic combo
        /// writer emits its Data under DataProviderParameters.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("ControlType:DataSourceFrom")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
            set { this.SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Its default comes from the parent node. When the parent is a VariableNode based on an
        /// SDT, the default references that same object; in every other case it is null. It is
        /// required for an Edit when Suggest is on or InputType is Descriptions, and for a dynamic
        /// combo that is fed from attributes.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeValidResolver(@"ControlType:Suggest:InputType:DataSourceFrom")]
        [Category("Control Info")]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues
        {
            get { return base.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemValues"); }
            set { this.SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required for an Edit only when InputType is Descriptions; Suggest on its own does not
        /// require it. It is also required for a dynamic combo that is not fed by a data provider.
        /// Both writers emit it only when it is based on an SDT.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [Category("Control Info")]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions
        {
            get { return base.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemDescriptions"); }
            set { this.SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of a field in the data provider's output SDT. The default is the first
        /// leaf item whose type equals the parent's data type. For example, with root leaves Code
        /// of the parent's type followed by Label of another type, the default is Code. IsValid
        /// rejects a name that the SDT does not contain.
        /// </summary>
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [Description("ItemValues")]
        public string DataProviderItemValues
        {
            get { return base.GetPropertyValue<string>("DataProviderItemValues"); }
            set { this.SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Defaults to the first VARCHAR leaf of the data provider's output SDT, whatever the
        /// parent's own type is. IsValid checks that the chosen name exists in that SDT whenever
        /// the source is a data provider.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [NodePropertyDefinitionAttribute]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Category("Control Info")]
        [Description("ItemDescriptions")]
        public string DataProviderItemDescriptions
        {
            get { return base.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is shown for every dynamic combo and for an Edit with Suggest on.
        /// Both the Edit writer and the dynamic combo writer emit it under ControlSortDescription.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinitionAttribute]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public bool SortDescriptions
        {
            get { return base.GetPropertyValue<bool>("SortDescriptions"); }
            set { this.SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Shown only for an Edit with Suggest on. Even so, both the Edit writer and the dynamic
        /// combo writer always emit it as its integer value.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
            set { this.SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Shown only for an Edit with Suggest on, and emitted only by the Edit writer.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return base.GetPropertyValue<bool>("CaseSensitive"); }
            set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Defaults to 5. The Edit writer emits it under MaxItems, and nothing in this class checks
        /// its range.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [NodePropertyDefinitionAttribute]
        public int SuggestMaxItems
        {
            get { return base.GetPropertyValue<int>("SuggestMaxItems"); }
            set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for dynamic combo, combo and radio button controls. The combo and radio writers
        /// add EmptyItemText only when this flag is true, whereas the dynamic combo writer always
        /// writes both.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        public bool EmptyItem
        {
            get { return base.GetPropertyValue<bool>("EmptyItem"); }
            set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent: a FilterNode parent gets GX_AllItems and any other
        /// parent gets GX_EmptyItemText. It is hidden whenever EmptyItem is false.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        public string EmptyItemText
        {
            get { return base.GetPropertyValue<string>("EmptyItemText"); }
            set { this.SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown for check boxes and radio buttons. The combo box writer also emits it whenever it
        /// is not null.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return base.GetPropertyValue<string>("ControlTitle"); }
            set { this.SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a check box it must be a non-empty string; for any other control type every value
        /// passes IsValid.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [BaseDesignerNodeValidResolverAttribute("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get { return base.GetPropertyValue<string>("CheckedValue"); }
            set { this.SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Follows the same rule as CheckedValue. The check box writer writes both values without
        /// checking them, so null values go into the dictionary as they are.
        /// </summary>
        [BaseDesignerNodeValidResolverAttribute("ControlType")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return base.GetPropertyValue<string>("UncheckValue"); }
            set { this.SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Shown only for radio buttons. The radio writer emits it as its integer value under
        /// ControlDirection.
        /// </summary>
        [DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
            set { this.SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Shown for every dynamic combo, and for an Edit with Suggest on or InputType
        /// Descriptions. The Edit writer leaves it out when its Data is blank after trimming, while
        /// the dynamic combo writer only checks Conditions for null.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("ControlType:Suggest:InputType")]
        [NodePropertyDefinitionAttribute]
        [Category("Control Info")]
        public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Has the same visibility rule as Conditions. When it is not null, its Data is emitted
        /// under ControlRestrictedBy.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        [NodePropertyDefinitionAttribute]
        public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
        {
            get { return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// The fixed list of values for combo boxes and radio buttons. The writers turn it into a
        /// single string through its TypeDescriptor converter.
        /// </summary>
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolverAttribute("ControlType")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
        {
            get { return base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
            set { this.SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Computes the default for the four properties whose attributes ask for a resolved
        /// default. It always returns true, sometimes with a null value, and throws for any other
        /// name. DataProvider is read from the supplied bag rather than from this node's own
        /// property.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    // Only an SDT-based variable parent supplies a default. Attribute parents, and
                    // variables with no BasedOn or a non-SDT BasedOn, get null.
                    if (this.Parent is VariableNode)
                    {
                        VariableNode variableNode = this.Parent as VariableNode;
                        if (variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.SDT)
                        {
                            value = new BasedOnReference(variableNode.BasedOn.ObjKey);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                    else
                    {
                        value = null;
                    }
                    break;
                case "DataProviderItemValues":
                    Jalnora.Genexus.Common.Objects.DataProvider valuesDataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
                    value = null;
                    // Matching a field needs the parent's data type. A variable parent with no
                    // BasedOn is skipped here, because GetDataType would dereference that missing
                    // BasedOn. A parent that is neither an attribute nor a variable still reaches
                    // GetDataType, which throws.
                    if (valuesDataProvider != null && !(this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null))
                    {
                        Jalnora.Genexus.Common.eDBType dataType = GetDataType((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.Parent);
                        value = GetFirstSDTItemByType(valuesDataProvider, dataType);
                    }
                    break;
                case "DataProviderItemDescriptions":
                    Jalnora.Genexus.Common.Objects.DataProvider descriptionsDataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
                    value = null;
                    // This default needs no parent type: it always asks for the first VARCHAR
                    // leaf, so a provider whose SDT has none yields null.
                    if (descriptionsDataProvider != null)
                    {
                        value = GetFirstSDTItemByType(descriptionsDataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
                    }
                    break;
                case "EmptyItemText":
                    if (this.Parent is FilterNode)
                    {
                        value = "GX_AllItems";
                    }
                    else
                    {
                        value = "GX_EmptyItemText";
                    }
                    break;
                default:
                    // An unhandled name is a configuration error. The message carries the property
                    // name and this node's Path.
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return true;
        }

        /// <summary>
        /// Visibility is decided from the values in the given bag, not from this node, so the
        /// result follows whatever ControlType, Suggest, InputType, DataSourceFrom and EmptyItem
        /// currently hold there. The required-value conditions in IsValid match these visibility
        /// conditions, so a hidden ItemValues, ItemDescriptions, CheckedValue or UncheckValue never
        /// fails on null.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // For an Edit it is shown when Suggest is on or InputType is Descriptions; with
                // Suggest False and any other InputType it is hidden. For a dynamic combo it is
                // shown unless DataSourceFrom is DataProvider. All other control types hide it.
                case nameof(ItemValues):
                    {
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        if (controlType == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.False
                                || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                        }

                        if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                        }

                        return false;
                    }
                case "InputType":
                case "Suggest":
                    return ControlInfoNode.ControlType_Enum.Edit == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                case "DataSourceFrom":
                    return ControlInfoNode.ControlType_Enum.DynamicComboBox == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                // The data-provider fields appear only when both conditions hold: the control is a
                // dynamic combo and DataSourceFrom is DataProvider.
                case "DataProvider":
                case "Parameters":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        return controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                case "SortDescriptions":
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        // Unlike FilterOperator, sorting is offered for every dynamic combo
                        // whatever Suggest holds.
                        if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return true;
                        }

                        if (controlType == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.False;
                        }

                        return false;
                    }
                case nameof(FilterOperator):
                case nameof(CaseSensitive):
                case nameof(SuggestMaxItems):
                    return ControlInfoNode.ControlType_Enum.Edit == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType")
                        && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.False;
                case nameof(EmptyItem):
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        return controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || controlType == ControlInfoNode.ControlType_Enum.ComboBox
                            || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
                    }
                case nameof(EmptyItemText):
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        // EmptyItem is checked first, so when it is false the text stays hidden
                        // for every control type.
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        {
                            return false;
                        }

                        return controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || controlType == ControlInfoNode.ControlType_Enum.ComboBox
                            || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
                    }
                case "CheckedValue":
                    return ControlInfoNode.ControlType_Enum.CheckBox == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                case "UncheckValue":
                    return ControlInfoNode.ControlType_Enum.CheckBox == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                case "RadioDirection":
                    return ControlInfoNode.ControlType_Enum.RadioButton == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                case nameof(ControlTitle):
                    return ControlInfoNode.ControlType_Enum.CheckBox == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType")
                        || ControlInfoNode.ControlType_Enum.RadioButton == propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                case "Conditions":
                case nameof(InstantiatedAttributes):
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        // A dynamic combo always shows these properties. For an Edit they follow
                        // the same Suggest-or-Descriptions rule as ItemValues, and any other type
                        // hides them.
                        if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return true;
                        }

                        if (controlType != ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return false;
                        }

                        return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.False
                            || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    }
                case "ItemDescriptions":
                    {
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        // Unlike ItemValues, an Edit shows ItemDescriptions only when InputType is
                        // Descriptions; Suggest on its own does not make it visible.
                        if (controlType == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                        }

                        if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                        }

                        return false;
                    }
                case "Values":
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        // Only the two fixed-list controls show Values; a dynamic combo takes its
                        // items from attributes or a data provider instead.
                        return controlType == ControlInfoNode.ControlType_Enum.ComboBox || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
                    }
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Checks a candidate value against the other settings in the bag. It returns true whenever
        /// the property is not required in the current setup, so only the gated cases reject null,
        /// empty or unknown values. Names without a case throw, and the message carries only the
        /// name.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum suggest = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest");
                            // When Suggest is on, item values must be set even if InputType is not
                            // Descriptions.
                            if (suggest != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.False)
                            {
                                return value != null;
                            }

                            Jalnora.Genexus.Common.Properties.ATT.InputType_Enum inputType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType");
                            if (inputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                            {
                                return value != null;
                            }

                            return true;
                        }

                        // A dynamic combo fed from a data provider takes its values from
                        // DataProviderItemValues instead, so a null here passes.
                        if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }

                        return true;
                    }
                case "ItemDescriptions":
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (controlType == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            Jalnora.Genexus.Common.Properties.ATT.InputType_Enum inputType = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType");
                            if (inputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                            {
                                return value != null;
                            }

                            return true;
                        }

                        if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox && dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }

                        return true;
                    }
                case "DataProviderItemValues":
                    {
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // There is nothing to check unless the source is a data provider and a
                        // name was given, so a null name passes.
                        if (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        {
                            return true;
                        }

                        // Looks the name up among the root items of the provider's output SDT. A
                        // DataProvider reference that is null, or that does not resolve to a data
                        // provider, passes.
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false);
                    }
                case "DataProviderItemDescriptions":
                    {
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        {
                            return true;
                        }

                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true);
                    }
                case "CheckedValue":
                case "UncheckValue":
                    {
                        ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
                        if (controlType == ControlInfoNode.ControlType_Enum.CheckBox)
                        {
                            // The as cast turns any non-string value into null, so such a value
                            // fails just like an empty string.
                            return !string.IsNullOrEmpty(value as string);
                        }

                        return true;
                    }
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Resolves the provider's OutputSDT in the form designer's model and reports whether the
        /// SDT's root holds an item named by the value's string form. A null provider counts as
        /// containing the item, so validation passes when there is nothing to check against.
        /// </summary>
        private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }

            Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            return sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference whose object is not a
        /// DataProvider. Callers treat that null as nothing to default or to validate against.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }

            return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
        }

        /// <summary>
        /// Walks the root items of the provider's output SDT in the order GetItems yields them. It
        /// returns the name of the first leaf whose type equals the requested type exactly, or null
        /// if none matches. The caller must pass a non-null provider, because OutputSDT is read
        /// from it straight away.
        /// </summary>
        private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in sdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                {
                    return item.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the data type of the node that owns this control. For an attribute node that is
        /// the type of its referenced Attribute; for a variable it is the type of its BasedOn typed
        /// object. Any other kind of node throws.
        /// </summary>
        private Jalnora.Genexus.Common.eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            if (node is VariableNode)
            {
                return (node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            }
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }

        /// <summary>
        /// Fills the caller's dictionary with the settings for the current ControlType.
        /// Dictionary.Add throws ArgumentException on a key that already exists, so the dictionary
        /// must not already hold ControlType or any key the chosen writer adds. A control type
        /// outside the five cases yields only a ControlType entry, and that entry's value is null.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", this.GetControlTypeValue(ControlType));
            switch (ControlType)
            {
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.Edit:
                    // The writers take the dictionary by ref but only add entries to it, so the
                    // caller's own instance is the one that gets filled.
                    this.SetEditControlInfo(ref properties);
                    break;
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each control type to the text written under ControlType; a value outside the five
        /// cases maps to null.
        /// </summary>
        private string GetControlTypeValue(Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.CheckBox:
                    return "Check Box";
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.ComboBox:
                    return "Combo Box";
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    return "Dynamic Combo Box";
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.Edit:
                    return "Edit";
                case Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode.ControlType_Enum.RadioButton:
                    return "Radio Button";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Emits the widest set of keys. DataSourceFrom is written as text, and it is left out for
        /// any value other than Attributes or DataProvider. FilterOperator, the sort flag,
        /// EmptyItem and EmptyItemText are always written, whatever EmptyItem holds.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)this.InputType);
            if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (this.DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }

            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }

            if (this.ItemValues != null)
            {
                // Unlike the Edit writer, this one resolves ItemValues by ObjKey without checking
                // that it is based on an SDT, and writes the found object's name rather than the
                // reference.
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.SDT)
            {
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Both the attribute-based and the data-provider-based item settings are written
            // whenever they are set; this writer does not filter them by DataSourceFrom.
            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            }

            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
            }

            if (this.Conditions != null)
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Writes the title, the empty-item flag and the fixed Values list. EmptyItemText follows
        /// only when EmptyItem is true.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }

            if (this.Values != null)
            {
                // The type's TypeDescriptor converter turns the whole value list into a single
                // string under ControlValues.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Writes the optional title and both check values. The check values are written even when
        /// they are null or empty.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Writes the same keys as the combo box writer plus ControlDirection, which holds
        /// RadioDirection's integer value.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }

            if (this.Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }

            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("AddEmptyItem", this.EmptyItem);
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Enums go out as integers: Suggest under EditAutocomplete and InputType under InputType.
        /// Item values and item descriptions are written only when they are based on an SDT, and
        /// each is written as the name of the object its ObjKey finds in the model.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);
            if (this.ItemValues != null && this.ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.SDT)
            {
                properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.SDT)
            {
                properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Trim is called on Data directly, so Data must not be null whenever Conditions is
            // set. Conditions that are blank after trimming are dropped.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            // FilterOperator, MaxItems, sorting and case sensitivity are written even when Suggest
            // is False.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }

        /// <summary>
        /// Returns the typed object behind the parent. For a variable that is the object its
        /// BasedOn ObjKey finds in the model; for an attribute node it is the referenced attribute.
        /// A failed ITypedObject cast gives null, a parent with no reference gives null, and any
        /// other parent type throws.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn != null)
                {
                    return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
                }
                return null;
            }
            if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
                }
                return null;
            }
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
