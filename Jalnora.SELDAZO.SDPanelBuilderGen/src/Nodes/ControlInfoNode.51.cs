/*
 * Holds the settings of the control that shows a variable or attribute node's value, stored as
 * named designer properties through GetPropertyValue and SetPropertyValue. The designer calls
 * IsVisibleProperty, IsValid and GetDefaultValue by property name; each reads ControlType,
 * Suggest, InputType and DataSourceFrom from the property bag it is given to decide which settings
 * show, which values pass and what they start as. Defaults and checks for the data provider fields
 * resolve the referenced data provider and its output SDT in the form model, and defaults also
 * depend on the parent node. SetControlInfoProperties then flattens the settings into a
 * string-keyed dictionary, choosing one setter per control type to decide which keys are written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   
	[NodeDefinition("ControlInfo", false, @"LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties

		#region ControlProperties
		/// <summary>
		/// Control Type
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		public ControlType_Enum ControlType
		{
			// ControlType drives most of this class: every IsVisibleProperty case reads it, most
			// IsValid cases branch on it, and SetControlInfoProperties picks its setter by it.
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}


        /// <summary>
        /// Suggest
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(ATT.Suggest_Enum.No)]
        public ATT.Suggest_Enum Suggest
        {
            // Shown only for Edit. Any value other than No shows ItemValues, SortDescriptions and
            // the three suggest options for an edit and makes ItemValues required. The edit setter
            // writes it as its integer value under EditAutocomplete.
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }


		/// <summary>
		/// ControlInputType
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			// Shown only for Edit. With Descriptions an edit shows and requires both ItemValues
			// and ItemDescriptions. The edit and dynamic combo setters both write it as an
			// integer, although it is hidden for a dynamic combo box.
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}


		/// <summary>
		/// DataSourceFrom
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			// Shown only for a dynamic combo box. DataProvider there hides ItemValues and
			// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider* field
			// names instead; any other value does the reverse.
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

        [NodePropertyDefinition(), Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            // Visible only for a dynamic combo box reading from a data provider.
            // KBObjectReferenceToDataProvider resolves it in the form model, and the resolved
            // object's OutputSDT supplies the field names that DataProviderItemValues and
            // DataProviderItemDescriptions are defaulted from and checked against.
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }

        }

        [NodePropertyDefinition(), Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        
        public ObjectParametersType Parameters
        {
            // Follows the same visibility rule as DataProvider; the dynamic combo setter writes
            // its Data as DataProviderParameters when it is set.
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }


		/// <summary>
		/// ItemValues
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues
		{
			// Defaults through GetDefaultValue to the attribute the parent variable is based on.
			// IsValid requires a non-null value under exactly the conditions in which
			// IsVisibleProperty shows it.
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}


		/// <summary>
		/// ItemDescriptions
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			// Required, as a non-null value, exactly when visible. Both setters that use it write
			// it only when it is based on an attribute, as that attribute's name under
			// ControlItemDescription.
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
        public string DataProviderItemValues
        {
            // Holds the name of a field in the data provider's output SDT, not a reference. Its
            // default is the first leaf item whose type matches the parent node's data type, and a
            // non-null value must name an item of that structure.
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            // Its default is the first VARCHAR leaf of the output SDT, whatever the parent's type;
            // IsValid looks the name up in that structure with searchOnlyChar set to true.
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }


		/// <summary>
		/// SortDescriptions
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			// Visible for every dynamic combo box and for edits with Suggest on; both of those
			// setters write it as ControlSortDescription.
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}


        [NodePropertyDefinition]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            // Visible only for edits with Suggest on, yet the edit and dynamic combo setters both
            // write it as an integer whatever the Suggest value.
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }


		/// <summary>
		/// CaseSensitive
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			// Visible only for edits with Suggest on; only the edit setter writes it.
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}


		/// <summary>
		/// SuggestMaxItems
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			// The edit setter writes it under MaxItems even when Suggest is No.
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}


		/// <summary>
		/// EmptyItem
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			// Visible for dynamic combo boxes, combo boxes and radio buttons; each of those three
			// setters writes it as AddEmptyItem.
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}


		/// <summary>
		/// EmptyItemText
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string EmptyItemText
		{
			// Visible only when EmptyItem is true for the same three control types, and its
			// default depends on whether the parent is a FilterNode. The combo and radio setters
			// write it only when EmptyItem is true, while the dynamic combo setter writes it in
			// every case.
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// ControlTitle
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			// Visible for check boxes and radio buttons; the combo box setter also writes it when
			// it is non-null, even though it is hidden there.
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}


        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string CheckedValue
        {
            // For a check box this must be a non-empty string; the check box setter writes it
            // under ControlCheckValue.
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }


        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        public string UncheckValue
        {
            // Same rule as CheckedValue; written under ControlUnCheckValue even when null.
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }


		/// <summary>
		/// RadioDirection
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			// Visible only for radio buttons; the radio setter writes it as an integer under
			// ControlDirection.
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}


        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            // Visible for every dynamic combo box and for edits with Suggest on or InputType
            // Descriptions. The edit setter leaves out conditions whose text is blank; the dynamic
            // combo setter writes any non-null value.
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }


        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            // Shares the visibility rule of Conditions; written as ControlRestrictedBy when
            // non-null.
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }


        /// <summary>
        /// Values
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public CT_GXTXVAL_type Values
        {
            // Visible for radio buttons and combo boxes, whose setters turn it into one string
            // through its TypeDescriptor converter.
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }


		#endregion

		/// <summary>
		/// GetDefaultValue
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each handled name returns true, even when the value it produces is null. A name not
			// listed here throws an SDPanelDesignerException that reports the name and this node's
			// Path instead of returning false.
			switch (propertyName)
			{
				case "ItemValues":
                    // Only a parent VariableNode whose BasedOn is an attribute yields a default, a
                    // reference to that attribute's key. A variable with no BasedOn or with
                    // another kind of BasedOn, and any other parent, give null.
                    if (this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn != null && (this.Parent as VariableNode).BasedOn.BasedOn == BasedOnType.Attribute)            
                    {
                        VariableNode node = this.Parent as VariableNode;
                        value = new BasedOnReference(node.BasedOn.ObjKey);
                        return true;
                    }
                    value = null;
                    return true;
                case "DataProviderItemValues":
                    {
                        // Reads DataProvider from the bag passed in rather than through this
                        // node's own accessor; with no reference, or one that does not resolve to
                        // a data provider, the default stays null.
                        DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        // A parent VariableNode with no BasedOn is skipped, since GetDataType
                        // reads BasedOn. Any other parent goes on to GetDataType, which throws
                        // unless the parent is an attribute or variable node.
                        if (dataProvider != null && !(this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null))
                        {
                            // For example, if the parent attribute has a numeric type, the result
                            // is the name of the first leaf in the output SDT with that same type,
                            // or null when no leaf has it.
                            value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
                        }
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
                        value = null;
                        if (dataProvider != null)
                        {
                            // Descriptions always default to a text field, so only the type
                            // VARCHAR is searched, with no regard to the parent.
                            value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
                        }
                        return true;
                    }
				case "EmptyItemText":
					// A FilterNode parent gets the resource name GX_AllItems and any other parent
					// gets GX_EmptyItemText; both cases return true.
					if(this.Parent is FilterNode)
					{
                        value = "GX_AllItems";
						return true;
					}
					else
					{
                        value = "GX_EmptyItemText";
						return true;
					}
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// IsVisibleProperty
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every case reads the bag passed in rather than this node's properties. A name with
			// no case falls out of the switch and throws below.
			switch (propertyName)
			{
				case "ItemValues":
                    {
                        ControlType_Enum controlTypeItemValues = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // For example, Edit with Suggest No and InputType Descriptions shows
                        // ItemValues, while DynamicComboBox with DataSourceFrom DataProvider hides
                        // it because DataProviderItemValues takes its place there.
                        return (controlTypeItemValues == ControlType_Enum.Edit &&
                                (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                                 propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
                               (controlTypeItemValues == ControlType_Enum.DynamicComboBox &&
                                propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
                    }
				case "ItemDescriptions":
                    {
                        ControlType_Enum controlTypeItemDescriptions = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Unlike ItemValues, Suggest alone does not show this for an edit; only
                        // InputType Descriptions does.
                        return (controlTypeItemDescriptions == ControlType_Enum.Edit &&
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ||
                               (controlTypeItemDescriptions == ControlType_Enum.DynamicComboBox &&
                                propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
                    }
                case "CaseSensitive":
				case "FilterOperator":
				case "SuggestMaxItems":
                    // These three suggest options appear only for edits whose Suggest is not No.
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                            propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
                case "Conditions":
                case "InstantiatedAttributes":
                    {
                        ControlType_Enum controlTypeConditions = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        // Any dynamic combo box shows these, whatever its DataSourceFrom; an edit
                        // needs Suggest on or InputType Descriptions.
                        return controlTypeConditions == ControlType_Enum.DynamicComboBox ||
                               (controlTypeConditions == ControlType_Enum.Edit &&
                                (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                                 propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
                    }
				case "SortDescriptions":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                           (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                            propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "EmptyItemText":
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // EmptyItem is tested first; when it is false the text is hidden for every
                    // control type.
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
                        (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				case "ControlTitle":
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				case "Suggest":
				case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "DataProvider":
				case "Parameters":
                    // The same rule also governs the two DataProvider* field names below: a
                    // dynamic combo box that reads from a data provider.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                           propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;
                case "EmptyItem":
                    ControlType_Enum controlTypeTmp1 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlTypeTmp1 == ControlType_Enum.DynamicComboBox || controlTypeTmp1 == ControlType_Enum.ComboBox || controlTypeTmp1 == ControlType_Enum.RadioButton);
                case "Values":
                    ControlType_Enum controlTypeTmp2 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlTypeTmp2 == ControlType_Enum.RadioButton || controlTypeTmp2 == ControlType_Enum.ComboBox);
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    ControlType_Enum controlTypeTmp3 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return controlTypeTmp3 == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
			}

			// Reached only by a name with no case above; the message reports the name and this
			// node's Path.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// IsValid
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
            // Each rule returns true whenever its condition does not hold, so only a value failing
            // an applicable rule is rejected. An unknown name throws, reporting only the name.
            switch (propertyName)
            {
                case "ItemValues":
                    {
                        ControlType_Enum control = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (control == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
                                propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                // Only presence is checked here; what the reference points to is
                                // not examined.
                                return (value != null);
                            }
                            return true;
                        }
                        if (control == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return (value != null);
                        }
                        return true;
                    }
                case "ItemDescriptions":
                    {
                        ControlType_Enum control = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (control == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                            {
                                return (value != null);
                            }
                            return true;
                        }
                        if (control == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return (value != null);
                        }
                        return true;
                    }
                case "CheckedValue":
                case "UncheckValue":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
                        return !String.IsNullOrEmpty(value as string);
                    return true;
                case "DataProviderItemValues":
                    {
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        // A null field name passes. Only a non-null name under DataSourceFrom
                        // DataProvider is looked up, and ControlType is not consulted.
                        if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        {
                            // Values are looked up with searchOnlyChar false, descriptions below
                            // with true.
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                        }
                        return true;
                    }
                case "DataProviderItemDescriptions":
                    {
                        ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                        if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        {
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                        }
                        return true;
                    }
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
		}

        /// <summary>
        /// Counts a missing data provider, or an OutputSDT reference that does not resolve to an
        /// SDT, as valid. The result is false only when a structure is found and its root's GetItem
        /// finds no item named by value.ToString(); for example, value "Code" passes when the root
        /// has an item called Code.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }

            SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((BaseDesignerNode)(this)).FormDesignerPart.Model) as SDT;
            return outputSDT == null || outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;           
        }

        /// <summary>
        /// A null reference gives null; a reference that resolves to an object of another type also
        /// gives null through the as cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return null;
            }
            return objectReference.GetKBObject(((BaseDesignerNode)(this)).FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the items returned by the output SDT root's GetItems in their order and returns
        /// the name of the first leaf item whose type equals type, or null when none matches.
        /// Callers must pass a non-null dataProvider.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((BaseDesignerNode)(this)).FormDesignerPart.Model) as SDT;
            foreach(SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                {
                        return item.Name;                    
                }
            }
            return null;

        }
        /// <summary>
        /// Gives the type of the parent field: the resolved attribute's type for an AttributeNode,
        /// the type of the BasedOn typed object for a VariableNode. Any other node throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {

            if (node is AttributeNode)
            {
                return (((AttributeNode)node).Attribute.GetKBObject(((BaseDesignerNode)(this)).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                return (((VariableNode)node).BasedOn.GetTypedObject(((BaseDesignerNode)(this)).FormDesignerPart.Model).Type);
            }
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }
#endregion

        /// <summary>
        /// Writes the display text of ControlType first and then the keys of one control-specific
        /// setter. Dictionary.Add throws on a key already present, so the dictionary must not
        /// already hold any key written here. A ControlType outside the five handled values writes
        /// ControlType as null and nothing more.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(this.ControlType));

            switch (this.ControlType)
            {
                case ControlType_Enum.Edit:
                    SetEditControlInfo(ref properties);
                    break;
                case ControlType_Enum.CheckBox:
                    SetCheckBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.ComboBox:
                    SetComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.DynamicComboBox:
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case ControlType_Enum.RadioButton:
                    SetRadioButtonControlInfo(ref properties);
                    break;
            }
        }


        /// <summary>
        /// Maps each of the five control types to the label text written under ControlType; any
        /// other value gives null.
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

        #region "Control Info Setter"

		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("InputType", (int)this.InputType);

            // A DataSourceFrom other than Attributes or DataProvider leaves the DataSourceFrom key
            // out.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // The referenced object's name is written, resolved through KBObject.Get on the form
            // model, rather than the reference itself.
            if (DataProvider != null)
                properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);

            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            if (this.ItemValues != null)
                properties.Add("ControlItemValues", 
                    KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            // Descriptions based on anything other than an attribute are left out.
            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemDescription", 
                    KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            
            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            // These four keys are written whatever the other settings are, so EmptyItemText
            // appears here even when EmptyItem is false.
            properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("AddEmptyItem", this.EmptyItem);

            properties.Add("EmptyItemText", this.EmptyItemText);
        }

		/// <summary>
		/// The title is written only when non-null, and EmptyItemText only when EmptyItem is true;
		/// Values become one string through the converter registered for their type.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if(this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if(this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			if(this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

        /// <summary>
        /// Both check values are written even when null, unlike ControlTitle.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
            if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

		/// <summary>
		/// Uses the same key pattern as the combo box setter, with ControlDirection added.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
            if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			if(this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			properties.Add("ControlDirection", (int)this.RadioDirection);

			properties.Add("AddEmptyItem", this.EmptyItem);
			if(this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// The suggest settings FilterOperator, MaxItems, ControlSortDescription and CaseSensitive
		/// are written whether or not Suggest is on; only item references and conditions are
		/// filtered.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);

			properties.Add("InputType", (int)this.InputType);

			if(ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if(ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// Conditions whose Data is empty or only whitespace are left out; the written value is
			// the untrimmed Data.
			if ((Conditions != null) && (!String.IsNullOrEmpty(Conditions.Data.Trim())))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if(InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);

			properties.Add("MaxItems", this.SuggestMaxItems);

			properties.Add("ControlSortDescription", this.SortDescriptions);

			properties.Add("CaseSensitive", this.CaseSensitive);
		}

        #endregion

		/// <summary>
		/// Resolves the typed object from the parent: the key of a VariableNode's BasedOn or an
		/// AttributeNode's attribute, each looked up in the form model. A missing reference, or an
		/// object that is not an ITypedObject, gives null, and any other kind of parent throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if(this.Parent is VariableNode)
			{
				if(((VariableNode)this.Parent).BasedOn != null)
					return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
				else
                    return null;
			}
			else if(this.Parent is AttributeNode)
			{
				if(((AttributeNode)this.Parent).Attribute != null)
					return ((AttributeNode)this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				else
					return null;
			}
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

    }
}
