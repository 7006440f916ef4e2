/*
 * Holds the control settings for the attribute or variable node that is its parent, and answers
 * the designer's questions about them. It stores each setting in the node's property bag under a
 * string name. Three switch-based methods keyed by those names decide which settings are visible,
 * which values are valid and what the defaults are. They read the current values from the bag
 * handed to them, and resolve data providers, SDTs and attributes through FormDesignerPart.Model.
 * For output, SetControlInfoProperties writes the ControlType entry first and then hands the same
 * dictionary to a writer for that control type, which adds the entries that type needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resources.Images;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Artech.Genexus.Common.Services;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node used to construct the SDPanel.
    /// </summary>
    [NodeDefinitionAttribute("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
        ImageProperties = "ControlType", InternalNameVisible = false)]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Type of SD panel control.
        /// </summary>
        [Description("")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        public ControlInfoNode.ControlType_Enum ControlType
        {
            // Every property here reads and writes the node's property bag under its own name as a
            // string. These strings must stay identical to the case labels in IsVisibleProperty,
            // IsValid and GetDefaultValue, because those methods look values up by the same names
            // and throw for any name they do not handle.
            get { return GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Determines if the control will have suggest lookup capabilities.
        /// </summary>
        [Category("Control Info")]
        [DefaultValue(ATT.Suggest_Enum.NotSet)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.Suggest_Enum Suggest
        {
            // Shown only when ControlType is Edit. For an edit, any value other than NotSet also
            // makes ItemValues, Conditions, InstantiatedAttributes, SortDescriptions,
            // SuggestMaxItems, FilterOperator and CaseSensitive visible, and makes ItemValues
            // required.
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Determines the input type of the control.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]      
        public ATT.InputType_Enum InputType
        {
            // Shown only for edits, where Character makes ItemValues and ItemDescriptions visible
            // and non-null values required. The dynamic combo box writer still emits it as an
            // integer even though it is hidden for that control type.
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Determines where the databse of the control comes from (Attributes or Data Provider).
        /// </summary>
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            // Visible only for a dynamic combo box. DataProvider swaps ItemValues and
            // ItemDescriptions for DataProvider, Parameters and the two DataProvider item-name
            // properties, and drops the non-null requirement on ItemValues and ItemDescriptions.
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Data Provider used to provide data for the control.
        /// </summary>
        [Category("Control Info")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        public KBObjectReference DataProvider
        {
            // Resolved through KBObjectReferenceToDataProvider when computing defaults and
            // validating item names; the dynamic combo box writer emits only the referenced
            // entity's name.
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Parameters used by the Data Provider.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            // Visible under the same condition as DataProvider; the dynamic combo box writer
            // copies its Data text unchanged to the DataProviderParameters entry.
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Attribute or variable which contains the values of the items in the control.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]      
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            // The default comes from the parent variable's attribute base, when it has one. For an
            // edit with suggest or character input, and for a dynamic combo box fed from
            // attributes, IsValid rejects null.
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// SDT item which contains the values of the items in the control.
        /// </summary>
        [Description("ItemValues")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]        
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemValues
        {
            // Holds an SDT item name as plain text rather than a reference. The default is the
            // first leaf of the data provider's output SDT whose type equals the parent
            // attribute's or variable's type, and IsValid accepts null or any name the SDT root
            // resolves.
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Attribute or variable which contains the description of the items in the control.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            // Both the edit and the dynamic combo box writer emit this only when it is based on an
            // attribute; other kinds of base are not written.
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }
        
        /// <summary>
        /// SDT item which contains the description of the items in the control.
        /// </summary>
        [Description("ItemDescriptions")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            // The default is the first VARCHAR leaf of the data provider's output SDT. Validation
            // accepts null or any name found at the SDT root.
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Determines if the suggest results will be sorted.
        /// </summary>
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool SortDescriptions
        {
            // Visible for dynamic combo boxes and for edits with suggest; both of those writers
            // emit it as ControlSortDescription.
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Filter operator used to select suggest options.
        /// </summary>
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            // Visibility is limited to edits with suggest, yet both the edit and the dynamic combo
            // box writer emit its integer value.
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Is suggest is case Sensitive or not (edits with suggest only).
        /// </summary>
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            // Emitted only by the edit writer; the visibility rule is shared with SuggestMaxItems
            // and FilterOperator.
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Maximum number of records used in suggest.
        /// </summary>
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [DefaultValue(5)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public int SuggestMaxItems
        {
            // Defaults to 5 and is emitted as MaxItems by the edit writer only. No range check is
            // applied here, so zero or negative values pass through unchanged.
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Determines if the dynamic combo box or dynamic list box has an special 'blank' item by default.
        /// </summary>
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public bool EmptyItem
        {
            // Visible for dynamic combo boxes, combo boxes and radio buttons. The combo box and
            // radio button writers add EmptyItemText only when this is true.
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Text to be used in the 'empty' item (used with combo boxes, dynamic combo boxes and radio buttons).
        /// </summary>
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            // The default depends on the parent node: GX_AllItems under a FilterNode,
            // GX_EmptyItemText anywhere else.
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Title of the control (used with check boxes and radio buttons).
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public string ControlTitle
        {
            // Visible only for check boxes and radio buttons, but the combo box writer also emits
            // it whenever it is not null.
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// Checked value for check boxes (only works for check boxes).
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            // For a check box, IsValid rejects null, empty and non-string values; for other
            // control types any value passes.
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Unchecked value for check boxes (only works for check boxes).
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            // Shares CheckedValue's validation. The check box writer emits it as
            // ControlUnCheckValue even when it is null.
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Determines the horizontal or vertical orientation of the following radio buttons.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            // Visible only for radio buttons and emitted as its integer value under
            // ControlDirection.
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Filter used to further restrict suggest & dynamic controls by using attributes or filters.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            // Shown for every dynamic combo box, and for edits with suggest or character input.
            // Its Data text becomes ControlWhere.
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Attributes used to further restrict suggest & dynamic controls.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            // Same visibility rule as Conditions; its Data text is emitted as ControlRestrictedBy
            // by the edit and dynamic combo box writers.
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// List of values of the control.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            // Visible for combo boxes and radio buttons. Those writers turn it into a single
            // string through its TypeDescriptor converter.
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }
        
        #region INodeGetDefaultValue Members

        /// <summary>
        /// Gets the default value of a node property. 
        /// </summary>
        /// <param name="propertyName">The name of the property for which you want to get the default value.</param>
        /// <param name="properties">The properties object.</param>
        /// <param name="value">The default value of the property.</param>
        /// <returns>A value indicating whether a default value was generated.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            // Every handled name returns true even when value ends up null, so null is itself a
            // valid default here, meaning there is nothing to suggest. Names that are not handled
            // throw instead of returning false.
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        // Only a variable parent can supply this default. Example: a variable
                        // based on attribute X yields a new reference to X's key. A variable based
                        // on something other than an attribute, a variable with no base, or an
                        // attribute parent yields null.
                        if (this.Parent is VariableNode)
                        {
                            VariableNode varNode = this.Parent as VariableNode;

                            if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                            {
                                value = new BasedOnReference(varNode.BasedOn.ObjKey);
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
                        return true;
                    }
                case "EmptyItemText":
                    {
                        // The parent type picks the text key. Any parent other than a FilterNode,
                        // including an attribute or variable node, gets the empty-item key.
                        if (this.Parent is FilterNode)
                        {
                            value = "GX_AllItems";
                        }
                        else
                        {
                            value = "GX_EmptyItemText";
                        }
                        return true;
                    }
                case "DataProviderItemValues":
                    {
                        // The data provider is read from the supplied property bag, not from
                        // this.DataProvider, so the default follows the value currently being
                        // edited. A null reference, or one that is not a DataProvider, leaves
                        // value null.
                        DataProvider dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;

                        if (dataProvider != null)
                        {
                            // The wanted SDT item type is the parent's own data type, so a VARCHAR
                            // attribute parent picks the first VARCHAR leaf. GetDataType throws if
                            // the parent is neither an attribute nor a variable node.
                            value = GetFirstSDTItemByType(dataProvider, this.GetDataType((BaseDesignerNode)this.Parent));
                        }
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        DataProvider dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;

                        if (dataProvider != null)
                        {
                            // Descriptions always look for a VARCHAR leaf, whatever the parent's
                            // type.
                            value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                        }
                        return true;
                    }
                default:
                    {
                        // The message carries the property name and this node's path, so a
                        // resolver attribute naming a property with no case here fails loudly at
                        // runtime.
                        throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                    }
            }
        }

        #endregion
        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Determines if a property is visible or not.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyBag">Object that holds all properties of the node.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            // Each case reads the current values from the bag passed in rather than from this
            // node's properties, so the answer reflects edits that are still pending. Any property
            // name without a case reaches the throwing default branch.
            switch (propertyName)
            {
                // Suggest is shown only for edits.
                case "Suggest":
                    {
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit);
                    }
                // InputType is shown only for edits.
                case "InputType":
                    {
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit);
                    }
                case "Values":
                    {
                        // ControlType is read twice from the bag; the second read is only needed
                        // when the first comparison fails.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.ComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton);
                    }
                case "ItemValues":
                    {
                        // For an edit, suggest or character input shows ItemValues. For a dynamic
                        // combo box it is hidden only when fed from a data provider. Example:
                        // Edit, Suggest NotSet, InputType Character gives true; CheckBox always
                        // gives false.
                        if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSet
                                || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Character);
                        }
                        else if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
                        }
                        else return false;
                    }
                case "ItemDescriptions":
                    {
                        // For an edit, unlike ItemValues, suggest alone does not show
                        // descriptions; only character input does.
                        if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Character);
                        }
                        else if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
                        }
                        else return false;
                    }
                case "EmptyItemText":
                    {
                        // Needs both conditions. Example: a combo box with EmptyItem false hides
                        // the text, and so does a check box with EmptyItem true.
                        return (propertyBag.GetPropertyValue<bool>("EmptyItem") == true
                            && (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.ComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton));
                    }
                case "DataProviderItemValues":
                    {
                        // The two DataProvider item-name properties appear only for a dynamic
                        // combo box fed from a data provider, exactly mirroring the case where
                        // ItemValues and ItemDescriptions disappear.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "DataProviderItemDescriptions":
                    {                       
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "ControlTitle":
                    {
                        // Shown for check boxes and radio buttons, though the combo box writer
                        // also reads ControlTitle.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton);
                    }
                case "CheckedValue":
                    {
                        // CheckedValue is shown only for check boxes.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox);
                    }
                case "UncheckValue":
                    {
                        // UncheckValue is shown only for check boxes.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox);
                    }
                case "RadioDirection":
                    {
                        // RadioDirection is shown only for radio buttons.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton);
                    }
                case "Conditions":
                    {
                        // Because && binds tighter than ||, this reads DynamicComboBox || (Edit &&
                        // (suggest set || Character)). A dynamic combo box always shows
                        // Conditions; an edit with Suggest NotSet and a non-Character input type
                        // hides it.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit
                            && (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSet
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Character));
                    }               
            
                case "InstantiatedAttributes":
                    {
                        // Same precedence and rule as Conditions, so the two properties always
                        // appear together.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit
                            && (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSet
                            || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Character));
                    }
                case "DataSourceFrom":
                    {
                        // DataSourceFrom is shown only for dynamic combo boxes.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox);
                    }
                case "DataProvider":
                case "Parameters":
                    {
                        // DataProvider and Parameters share a single case, so they are always
                        // shown or hidden together.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "SortDescriptions":
                    {
                        // Read as DynamicComboBox || (Edit && suggest set); an edit with character
                        // input but no suggest does not show this.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit
                            && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSet);
                    }
                case "SuggestMaxItems":
                case "FilterOperator":
                case "CaseSensitive":
                    {
                        // These three suggest settings share one rule: an edit whose Suggest is
                        // anything but NotSet.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit 
                            && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSet);
                    }
                case "EmptyItem":
                    {
                        // Matches the control types whose writers emit AddEmptyItem: combo box,
                        // dynamic combo box and radio button.
                        return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.ComboBox
                            || propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton);
                    }
                default:
                    {
                        // The message includes the node's path to help locate which node asked.
                        throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
                    }
            }
        }
        #endregion
        #region INodeValidProperty Members

        /// <summary>
        /// Determines if a given value for a property is valid.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyBag">Object that holds all properties of the node.</param>
        /// <param name="value">Value to evaluate.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // Returns false to flag an unacceptable value. Exactly six names are handled; any
            // other name throws rather than being treated as valid.
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        // The requirement tracks the visibility rule, so a hidden ItemValues is
                        // always valid. Example: a dynamic combo box fed from attributes with a
                        // null value returns false; the same control fed from a data provider
                        // returns true.
                        if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NotSet
                                || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Character)
                            {
                                return (value != null);
                            }
                            else return true;
                        }
                        else if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider || value != null);
                        }
                        else return true;
                    }
                case "ItemDescriptions":
                    {
                        // Descriptions are required for an edit only with character input; suggest
                        // alone does not make them mandatory.
                        if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit)
                        {
                            return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Character || value != null);
                        }
                        else if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox)
                        {
                            return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider || value != null);
                        }
                        else return true;
                    }          
                case "CheckedValue":
                case "UncheckValue":
                    {
                        if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox)
                        {
                            // The value is cast with as, so a non-string value counts as empty and
                            // is rejected for a check box.
                            return (string.IsNullOrEmpty(value as string) == false);
                        }
                        else return true;
                    }
                case "DataProviderItemValues":
                    {
                        // Only checked when the data source is a data provider. A null name is
                        // accepted, and the helper treats a reference that does not resolve to a
                        // DataProvider as containing any item.
                        if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return (value == null || SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false));
                        }
                        else return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        // Same check as DataProviderItemValues, applied to the description name.
                        if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return (value == null || SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true));
                        }
                        else return true;
                    }
                default:
                    {
                        // Unlike the other two resolvers, the message names only the property, not
                        // the node path.
                        throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
                    }
            }
        }

        #endregion
        #region Helper methods
        /// <summary>
        /// Determines if a Data Provider contains an SDT Item with the specific given name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            // A missing data provider is treated as containing every item, so validation passes
            // until one is chosen.
            if (dataProvider == null) return true;

            // Reads the provider's OutputSDT reference from its property set and resolves it in
            // the designer model as an SDT.
            SDT sdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject((this.FormDesignerPart.Model)) as SDT;
            // The lookup goes through the SDT's root by the value's string form, so a name that
            // GetItem does not resolve from the root makes the value invalid.
            var rootItem = sdt.SDTStructure.Root.GetItem(value.ToString());

            return rootItem != null;
        }

        /// <summary>
        /// Returns a proper Data Provider object given a KBObject Reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            // A null reference yields null without touching the model.
            if (objectReference == null) return null;

            // The as cast yields null when the referenced object exists but is not a DataProvider,
            // which callers then treat as no provider.
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Returns the first SDTItem in an SDT assigned to a Data Provider which has the given type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetFirstSDTItemByType(DataProvider dataProvider, Genexus.Common.eDBType type)
        {
            // Resolves the provider's output SDT and walks the root's GetItems in order. Group
            // items are skipped even when their type matches, and the first matching leaf's name
            // is returned as a string; null comes back when no leaf matches.
            foreach (SDTItem item in (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem == true && item.Type == type)
                {
                    return item.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the data type of an attribute or a variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                // For an attribute node, the type comes from the resolved Attribute object.
                return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                // For a variable node, the type comes from the typed object its BasedOn reference
                // resolves to.
                return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
            }
            else
            {
                // Any other node kind throws; GetDefaultValue reaches this with the parent node,
                // so a ControlInfo node under another kind of parent cannot get data provider item
                // defaults.
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }
        #endregion
        #region Control Info Generation

        /// <summary>
        /// Sets the control info properties according to the control type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetControlInfoProperties(System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Dictionary.Add throws on duplicate keys, so the caller must pass a dictionary that
            // holds none of the keys written here. ControlType is written first, and no per-type
            // writer adds that key again.
            properties.Add("ControlType", this.GetControlTypeValue(this.ControlType));

            // A control type without a case here gets only the ControlType entry.
            switch (this.ControlType)
            {
                case ControlInfoNode.ControlType_Enum.Edit:
                    {
                        this.SetEditControlInfo(ref properties);
                        break;
                    }
                case ControlInfoNode.ControlType_Enum.CheckBox:
                    {
                        this.SetCheckBoxControlInfo(ref properties);
                        break;
                    }
                case ControlInfoNode.ControlType_Enum.ComboBox:
                    {
                        this.SetComboBoxControlInfo(ref properties);
                        break;
                    }
                case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    {
                        this.SetDynamicComboBoxControlInfo(ref properties);
                        break;
                    }
                case ControlInfoNode.ControlType_Enum.RadioButton:
                    {
                        this.SetRadioButtonControlInfo(ref properties);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the string used in the ControlType property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
        {
            // Maps each enum value to the display text written to the output, for example
            // DynamicComboBox to "Dynamic Combo Box".
            switch (controlType_Enum)
            {
                case ControlInfoNode.ControlType_Enum.CheckBox:
                    {
                        return "Check Box";
                    }
                case ControlInfoNode.ControlType_Enum.ComboBox:
                    {
                        return "Combo Box";
                    }
                case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    {
                        return "Dynamic Combo Box";
                    }
                case ControlInfoNode.ControlType_Enum.Edit:
                    {
                        return "Edit";
                    }
                case ControlInfoNode.ControlType_Enum.RadioButton:
                    {
                        return "Radio Button";
                    }
            }
            // Any enum value not listed above yields null, which SetControlInfoProperties still
            // adds as the ControlType entry.
            return null;
        }

        /// <summary>
        /// Sets the control info for any dynamic combo boxes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            // The enum is written as its underlying integer rather than its name.
            properties.Add("InputType", (int)this.InputType);

            // DataSourceFrom is written as text; an enum value other than these two leaves the key
            // out entirely.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }
            // From here on, each entry depends only on whether its property is set, not on
            // DataSourceFrom, so both the attribute-based and the data-provider-based entries can
            // appear together.
            if (this.DataProvider != null)
            {
                // The reference's entity key is looked up in the model and the object is cast to
                // Entity to obtain its name.
                properties.Add("DataProvider", ((Entity)KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey)).Name);
            }
            if (this.Parameters != null)
            {
                properties.Add("DataProviderParameters", this.Parameters.Data);
            }
            if (this.ItemValues != null)
            {
                // ItemValues is written by its ObjKey's entity name whatever the kind of base,
                // whereas descriptions below require an attribute base.
                properties.Add("ControlItemValues", ((Entity)KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey)).Name);
            }
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", ((Entity)KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey)).Name);
            }
            if (this.DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }
            if (this.DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            if (this.Conditions != null)
            {
                // The Data text is written as is, so blank or whitespace-only conditions still
                // produce a ControlWhere entry here.
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // These four entries are written unconditionally; EmptyItemText is included even when
            // EmptyItem is false and may be null.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Sets the control info for any combo boxes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            // The title is added only when set; AddEmptyItem is always written.
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            properties.Add("AddEmptyItem", this.EmptyItem);

            // Unlike the dynamic combo box writer, the text is emitted only when the empty item is
            // on.
            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
            if (this.Values != null)
            {
                // The converter registered for the values type turns the whole list into one
                // string for ControlValues.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Sets the control info for any check boxes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Only a non-null title is written.
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            // Both values are written even when null; IsValid is what flags them as missing for a
            // check box.
            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Sets the control info for any radio buttons.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Only a non-null title is written.
            if (this.ControlTitle != null)
            {
                properties.Add("ControlTitle", this.ControlTitle);
            }
            if (this.Values != null)
            {
                // Uses the same converter path as the combo box writer, so both control types
                // encode their value list the same way.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
            // The direction is written as the enum's integer value.
            properties.Add("ControlDirection", (int)this.RadioDirection);
            // AddEmptyItem is always written, while EmptyItemText below depends on it.
            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
            {
                properties.Add("EmptyItemText", this.EmptyItemText);
            }
        }

        /// <summary>
        /// Sets the control info for any edit boxes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Suggest is emitted under the EditAutocomplete key as its integer value, alongside
            // the integer input type.
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            // Only attribute-based item references are written for an edit; a reference with any
            // other base is left out.
            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemValues", ((Entity)KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey)).Name);
            }
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", ((Entity)KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey)).Name);
            }
            // Trim makes whitespace-only conditions count as empty. Example: Data of three spaces
            // adds no ControlWhere entry, while the dynamic combo box writer would add it.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }
            // The restriction list is written whenever it is set.
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // These four suggest settings are written for every edit, even when Suggest is NotSet.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }
        #endregion
        
        #region IGetTypedObject Members
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            // For an attribute parent, a missing attribute reference yields null; otherwise the
            // reference is resolved in the model and cast to ITypedObject.
            if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute == null)
                {
                    return null;
                }
                return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
            }
            else if (this.Parent is VariableNode)
            {
                // For a variable parent, a missing base yields null. Otherwise the base's ObjKey
                // is looked up directly, and the as cast gives null when that object is not typed.
                if ((this.Parent as VariableNode).BasedOn == null)
                {
                    return null;
                }
                return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
            }
            else
            {
                // Any other parent kind throws, as GetDataType does.
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }
        #endregion

        #region BaseDesignerNode members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for this node type.
            return 20028;
        }
        #endregion       
    }
}
