/*
 * Holds the control settings of a panel field as typed designer properties, decides which of them
 * are shown, checks their values, and writes them into a flat dictionary. Each property is stored
 * in the base node's property store under its own name through GetPropertyValue and
 * SetPropertyValue. The designer calls IsVisibleProperty, IsValid and GetDefaultValue with a
 * property bag, and all three branch on the ControlType in that bag and on Suggest, InputType and
 * DataSourceFrom, so one dependency rule often appears in several places. Item defaults come from
 * the parent node, or from the output SDT of the chosen data provider, looked up in the form
 * designer's model. SetControlInfoProperties writes ControlType as display text, then the keys of
 * that one control kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible=false, ImageProperties="ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// Every case of IsVisibleProperty reads ControlType, and SetControlInfoProperties switches
		/// on it. A new enum member therefore needs a case there and in GetControlTypeValue before
		/// any of its settings are shown or written.
		/// </summary>
		[NodePropertyDefinition]
		[Description("")]
		[Category("Control Info")]
        public ControlType_Enum ControlType
        {
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Suggest matters only for Edit controls. Any value other than no_suggest shows
        /// ItemValues, Conditions, InstantiatedAttributes, SortDescriptions, FilterOperator,
        /// CaseSensitive and SuggestMaxItems, and IsValid then requires ItemValues.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.Suggest_Enum.no_suggest)]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// InputType is shown only for Edit. The value Attribute shows and requires both ItemValues
        /// and ItemDescriptions even without suggest. SetDynamicComboBoxControlInfo still writes it
        /// as an integer, although it is hidden for that control.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Shown only for DynamicComboBox, where it chooses between attribute items (ItemValues,
        /// ItemDescriptions) and data provider items (DataProvider, Parameters,
        /// DataProviderItemValues, DataProviderItemDescriptions). For any control type the two
        /// groups are never visible together.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// The output SDT of the data provider named here supplies the default names and the valid
        /// names for DataProviderItemValues and DataProviderItemDescriptions.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Written under the key DataProviderParameters as its Data text, whenever it is non-null.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// GetDefaultValue derives this from the parent VariableNode's BasedOn key, so the default
        /// depends on the parent and is null under any other kind of parent. For DynamicComboBox
        /// the value is written whatever its BasedOn kind, while SetEditControlInfo also requires
        /// BasedOn to be KBObject.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Shown for an Edit with InputType Attribute, or for a DynamicComboBox not fed by a data
        /// provider. Unlike ItemValues, suggest alone does not show it. It is written as
        /// ControlItemDescription only when BasedOn is KBObject.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds an item name of the data provider's output SDT, not a reference. Its default is
        /// the first leaf item whose type equals the parent node's data type. IsValid accepts a set
        /// name only if the SDT root finds it.
        /// </summary>
        [NodePropertyDefinition]
        [Description("ItemValues")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Same rules as DataProviderItemValues, except that the default is the first VARCHAR leaf,
        /// whatever the parent's type.
        /// </summary>
        [NodePropertyDefinition]
        [Description("ItemDescriptions")]
        [Category("Control Info")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Shown for every DynamicComboBox, and for an Edit only with suggest. Both helpers write
        /// it as ControlSortDescription.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }

        /// <summary>
        /// Shown only for an Edit with suggest. Both the Edit and the DynamicComboBox helpers write
        /// it as an integer.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        /// <summary>
        /// Shown only for an Edit with suggest, and written only by SetEditControlInfo.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Written under the key MaxItems, and only by SetEditControlInfo. It defaults to 5
        /// records.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Shown for DynamicComboBox, ComboBox and RadioButton. The combo box and radio button
        /// helpers write EmptyItemText only when this is true; the dynamic combo box helper writes
        /// the text regardless.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// The default depends on the parent: GX_AllItems under a FilterNode and GX_EmptyItemText
        /// elsewhere. It is visible only while EmptyItem is true and the control is one of the
        /// three list kinds.
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Shown only for CheckBox and RadioButton. The combo box, check box and radio button
        /// helpers each write it when it is not null.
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
        /// For a CheckBox this must be a non-empty string, and any other control type accepts any
        /// value. SetCheckBoxControlInfo writes it as ControlCheckValue even when it is null.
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

        /// <summary>
        /// Same rule as CheckedValue, written as ControlUnCheckValue.
        /// </summary>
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
        /// Shown for RadioButton and written as its integer value under ControlDirection.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.HORIZONTAL)]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Shown for every DynamicComboBox, and for an Edit that has suggest or InputType
        /// Attribute. It is written as ControlWhere from its Data. The Edit helper skips blank
        /// text; the dynamic combo box helper needs only a non-null object.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Same visibility as Conditions, written as ControlRestrictedBy from its Data.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// The fixed item list of ComboBox and RadioButton, written under ControlValues as the
        /// string its TypeDescriptor converter produces.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

		/// <summary>
		/// Handles only the four names below and returns true for each, even when the computed
		/// value is null. Any other name throws. The data provider defaults read DataProvider from
		/// the bag passed in, not from this node's DataProvider property.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ItemValues")
			{
				VariableNode varNode = this.Parent as VariableNode;

				// All three checks must pass: the parent is a VariableNode, it has a BasedOn, and
				// that BasedOn points at a KB object. Otherwise, for example under an
				// AttributeNode parent, the default is null.
				if ((varNode != null) && (varNode.BasedOn != null) && (varNode.BasedOn.BasedOn == BasedOnType.KBObject))
				{
					value = new BasedOnReference(varNode.BasedOn.ObjKey);
				}
				else
				{
					value = null;
				}
			}
            else if (propertyName == "DataProviderItemValues")
            {
                // Worked example: the parent is a VARCHAR variable and the provider's SDT leaves
                // are Code (VARCHAR) and then Label (VARCHAR). The default becomes "Code", and
                // DataProviderItemDescriptions also becomes "Code".
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                if (dataProvider != null)
                {
                    // GetDataType throws when the parent is neither an AttributeNode nor a
                    // VariableNode, so this default needs one of those parents.
                    value = GetFirstSDTItemByType(dataProvider, GetDataType(this.Parent as BaseDesignerNode));
                }
                else
                {
                    value = null;
                }
            }
            else if (propertyName == "DataProviderItemDescriptions")
            {
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                if (dataProvider != null)
                {
                    // VARCHAR is fixed here, so descriptions default to the first text leaf
                    // whatever the value type is.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                }
                else
                {
                    value = null;
                }
            }
			else if (propertyName == "EmptyItemText")
			{
				// Under a filter the empty entry stands for "all items", so it gets a different
				// default text key.
				if (this.Parent is FilterNode)
				{
					value = "GX_AllItems";
				}
				else
				{
					value = "GX_EmptyItemText";
				}
			}
			else
            {
                // The message carries the property name and this node's Path, which locates the
                // node.
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

			return true;
		}

		/// <summary>
		/// Reads only from the bag passed in, never from this node's own properties, so visibility
		/// follows the values being edited. A name without a case, ControlType for example, reaches
		/// the throw at the end.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
                case "InputType":
                case "Suggest":
                    // Example: an Edit shows InputType and Suggest, and every other control type
                    // hides both.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "EmptyItem":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        // The same three kinds also gate EmptyItemText below.
                        return (controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.RadioButton);
                    }
                case "UncheckValue":
                case "CheckedValue":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
                case "ItemDescriptions":
                    {
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        // For an Edit, DataSourceFrom is ignored, and only InputType Attribute
                        // shows descriptions.
                        if (controlType == ControlType_Enum.Edit)
                        {
                            return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Attribute);
                        }

                        if (controlType == ControlType_Enum.DynamicComboBox)
                        {
                            return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                        }

                        return false;
                    }
                case "DataProviderItemDescriptions":
                case "DataProviderItemValues":
                case "Parameters":
                case "DataProvider":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                        // The whole data provider group appears only for a DynamicComboBox whose
                        // DataSourceFrom is DataProvider. Every other control type hides it.
                        if (controlType != ControlType_Enum.DynamicComboBox)
                        {
                            return false;
                        }

                        return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "ItemValues":
                    {
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        if (controlType == ControlType_Enum.Edit)
                        {
                            // Example: an Edit with suggest shows ItemValues even when InputType
                            // is not Attribute. A DynamicComboBox shows it with Attributes and
                            // hides it with DataProvider.
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.no_suggest)
                            {
                                return true;
                            }

                            return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Attribute);
                        }

                        if (controlType == ControlType_Enum.DynamicComboBox)
                        {
                            return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                        }

                        return false;
                    }
                case "SuggestMaxItems":
                case "CaseSensitive":
                case "FilterOperator":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
                    {
                        return false;
                    }

                    return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.no_suggest);
                case "ControlTitle":
                    // ControlTitle is true for CheckBox; for other types the result is whether the
                    // type is RadioButton.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
                    {
                        return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                    }

                    return true;
                case "EmptyItemText":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        // EmptyItem false hides the text first, whatever the control type.
                        if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        {
                            return false;
                        }

                        return (controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.RadioButton);
                    }
                case "DataSourceFrom":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
                case "Conditions":
                case "InstantiatedAttributes":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        // A DynamicComboBox shows Conditions and InstantiatedAttributes whatever
                        // DataSourceFrom is.
                        if (controlType == ControlType_Enum.DynamicComboBox)
                        {
                            return true;
                        }

                        if (controlType != ControlType_Enum.Edit)
                        {
                            return false;
                        }

                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.no_suggest)
                        {
                            return true;
                        }

                        return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Attribute);
                    }
                case "SortDescriptions":
                    // DynamicComboBox always shows SortDescriptions; for an Edit it depends on
                    // suggest alone, not on InputType.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                    {
                        return true;
                    }

                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
                    {
                        return false;
                    }

                    return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.no_suggest);
                case "Values":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        // Check boxes, edits and dynamic combo boxes take no fixed value list.
                        return (controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.RadioButton);
                    }
                default:
                    break;
            }
            // Reached only by the default case, because every handled case returns.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Checks six names and throws for any other. A false result marks the value invalid, and
		/// required references are judged only by being non-null.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                {
                    // Non-check-box controls accept anything, because these values are not used
                    // for them.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
                    {
                        return true;
                    }
                    // The value is cast with 'as string', so a non-string value counts as empty
                    // and fails.
                    return !string.IsNullOrEmpty(value as string);
                }
                case "ItemValues":
                {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        // An Edit requires ItemValues when it has suggest or InputType Attribute,
                        // and accepts null otherwise.
                        if (ATT.Suggest_Enum.no_suggest != propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest"))
                        {
                            return (value != null);
                        }
                        if (ATT.InputType_Enum.Attribute == propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType"))
                        {
                            return (value != null);
                        }
                        return true;
                    }
                    // A DynamicComboBox fed by a data provider uses the DataProvider item names
                    // instead, so null ItemValues is accepted there.
                    if ((controlType == ControlType_Enum.DynamicComboBox) && (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider))
                    {
                        return (value != null);
                    }
                    return true;
                }
                case "ItemDescriptions":
                {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (controlType == ControlType_Enum.Edit)
                    {
                        // For an Edit only InputType Attribute makes descriptions required;
                        // suggest does not.
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Attribute)
                        {
                            return true;
                        }
                        return (value != null);
                    }
                    if ((controlType == ControlType_Enum.DynamicComboBox) && (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider))
                    {
                        return (value != null);
                    }
                    return true;
                }
                case "DataProviderItemValues":
                {
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // A null name is accepted, and the SDT lookup runs only when the source is
                    // DataProvider and a name is set.
                    if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                    {
                        return true;
                    }
                    // The provider comes from the bag, so the name is checked against the provider
                    // being edited.
                    return SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                }
                case "DataProviderItemDescriptions":
                {
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                    {
                        return true;
                    }
                    return SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                }
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
        }

        /// <summary>
        /// A missing data provider returns true, so item names are not flagged before a provider is
        /// chosen. Otherwise it loads the SDT that the provider's OutputSDT property refers to, and
        /// looks up the value's string form with the root's GetItem; a non-null result counts as
        /// present.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider != null)
            {
                return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
            }
            return true;
        }

        /// <summary>
        /// A null reference gives null, and a reference to an object that is not a DataProvider
        /// also gives null through the 'as' cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference != null)
            {
                return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            }

            return null;
        }

        /// <summary>
        /// Walks the items that the output SDT root's GetItems returns, in that order. It skips
        /// items that are not leaves or whose type differs, and returns the first match's name, or
        /// null when none match. Example: leaves Id (type T) and Name (VARCHAR), searched for
        /// VARCHAR, return "Name".
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (!item.IsLeafItem || (item.Type != type))
                {
                    continue;
                }

                return item.Name;
            }

            return null;
        }

		/// <summary>
		/// Gives the data type of the node that owns this control info, used to match data provider
		/// items. It throws for any other node kind.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			AttributeNode attNode = node as AttributeNode;

			if (attNode != null)
			{
				// The attribute reference is resolved in the form designer's model, and the
				// attribute's Type is used.
				return (attNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}

			VariableNode varNode = node as VariableNode;

			if (varNode != null)
			{
				// A variable's type comes from the typed object behind its BasedOn.
				return varNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			}

			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

        /// <summary>
        /// Dictionary.Add throws when a key already exists, so the caller's dictionary must not
        /// already hold ControlType or any key the chosen helper adds. Each helper adds each of its
        /// keys at most once.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));

            // A ControlType with no case adds only the ControlType key, whose value is null from
            // GetControlTypeValue.
            switch (this.ControlType)
            {
                case ControlType_Enum.Edit:
                    this.SetEditControlInfo(ref properties);
                    break;
                case ControlType_Enum.CheckBox:
                    this.SetCheckBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.ComboBox:
                    this.SetComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.DynamicComboBox:
                    this.SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.RadioButton:
                    this.SetRadioButtonControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Maps the enum to the display text written under ControlType, and returns null for any
        /// other value.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case ControlType_Enum.CheckBox:
                    return "Check Box";
                case ControlType_Enum.ComboBox:
                    return "Combo Box";
                case ControlType_Enum.DynamicComboBox:
                    return "Dynamic Combo Box";
                case ControlType_Enum.Edit:
                    return "Edit";
                case ControlType_Enum.RadioButton:
                    return "Radio Button";
            }

            return null;
        }

        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // DataSourceFrom is written as text only for Attributes and DataProvider. Any other
            // enum value adds no DataSourceFrom key.
            properties.Add("InputType", (int)this.InputType);

            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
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
                // Resolves the stored object key in the model and writes the object's Name, not
                // the key.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOn == BasedOnType.KBObject))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            if (this.DataProviderItemValues != null)
            {
                // Data provider item names are written as stored, as field specifiers.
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

            // These four keys are always written for a dynamic combo box, EmptyItemText included
            // even when EmptyItem is false.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Writes the title, the empty item settings and the fixed value list of a static combo
        /// box.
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
                // The value list is turned into one string by the TypeDescriptor converter
                // registered for its type.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
            }
        }

        /// <summary>
        /// Writes the title and both check values; the check values are written even when null.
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
        /// Writes the same keys as the combo box, plus ControlDirection.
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
        /// Suggest is written as the integer EditAutocomplete. The item references are written only
        /// when they point at KB objects, as resolved names.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if ((this.ItemValues != null) && (this.ItemValues.BasedOn == BasedOnType.KBObject))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
            }

            if ((this.ItemDescriptions != null) && (this.ItemDescriptions.BasedOn == BasedOnType.KBObject))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
            }

            // Data is trimmed, so conditions of only whitespace are left out.
            if ((this.Conditions != null) && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", this.Conditions.Data);
            }

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }


        /// <summary>
        /// Gives the typed object behind the parent: the KB object of a variable's BasedOn, or the
        /// attribute object. It returns null when that reference is missing, and throws under any
        /// other kind of parent.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            VariableNode varNode = this.Parent as VariableNode;

            if (varNode != null)
            {
                if (varNode.BasedOn != null)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, varNode.BasedOn.ObjKey) as ITypedObject;
                }

                return null;
            }

            AttributeNode attNode = this.Parent as AttributeNode;

            if (attNode != null)
            {
                if (attNode.Attribute != null)
                {
                    return attNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }

                return null;
            }

            throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Fixed help page id for this node kind.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }
}
