/*
 * Keeps the control settings of a panel designer node and turns them into a flat key/value export.
 * The settings cover control type, suggest, data source, item values and descriptions, check
 * values, radio layout, conditions and fixed values, and each is stored by name through
 * GetPropertyValue/SetPropertyValue. The designer calls three resolvers keyed by property name.
 * IsVisibleProperty decides which settings apply to the chosen ControlType, GetDefaultValue fills
 * defaults from the parent node or the referenced data provider, and IsValid requires values where
 * the control needs them. SetControlInfoProperties later writes the current settings into a
 * dictionary, with keys chosen by control type, and the helpers resolve objects through
 * FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using SDT_ATT = Artech.Genexus.Common.Properties.ATT;
using SDT_SDTITEM = Artech.Genexus.Common.Properties.SDTITEM;
using Jalnora.SELDAZO.Common.Types;
using BASEDDB = Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false , ImageProperties="ControlType")]
    public partial class ControlInfoNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region "Properties"

        #region "Control Properties"
        /// <summary>
        /// IsVisibleProperty reads this value, directly or through a recursive call, for every
        /// other property it handles, so a new ControlType value means revisiting each switch
        /// below.
        /// </summary>
        [NodePropertyDefinition, Description(""), Category("Control Info")]
		public ControlType_Enum ControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<ControlType_Enum>("ControlType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ControlType", value); }
		}
        /// <summary>
        /// Shown only for Edit controls. Any value other than No shows SuggestMaxItems,
        /// CaseSensitive and FilterOperator, and makes ItemValues required.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(SDT_ATT.Suggest_Enum.No), Category("Control Info")]
        public SDT_ATT.Suggest_Enum Suggest
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<SDT_ATT.Suggest_Enum>("Suggest"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("Suggest", value); }
        }
        /// <summary>
        /// Shown only for Edit controls, where the Descriptions value makes both ItemValues and
        /// ItemDescriptions visible and required. Dynamic combo boxes still export it as an int.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public SDT_ATT.InputType_Enum InputType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<SDT_ATT.InputType_Enum>("InputType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("InputType", value); }
        }
        /// <summary>
        /// Visible only for dynamic combo boxes. Attributes selects the ItemValues/ItemDescriptions
        /// pair. DataProvider shows DataProvider, Parameters and the DataProviderItem* names
        /// instead, and makes IsValid check those names against the provider's output structure.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), Category("Control Info")]
        [DefaultValue(SDT_ATT.DataSourceFrom_Enum.Attributes)]
        public SDT_ATT.DataSourceFrom_Enum DataSourceFrom
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<SDT_ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("DataSourceFrom", value); }
        }
        /// <summary>
        /// Resolved through KBObjectReferenceToDataProvider, so a reference to an object that is
        /// not a DataProvider behaves like no reference: defaults come back null and validation
        /// passes.
        /// </summary>
        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(DataProvider)), BaseDesignerNodeVisibleResolver("DataSourceFrom"), Category("Control Info")]
        public KBObjectReference DataProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("DataProvider", value); }
        }
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        public ObjectParametersType Parameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<ObjectParametersType>("Parameters"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("Parameters", value); }
        }
        #endregion

        #region DynCombo/Suggest Props
        /// <summary>
        /// Its default comes from GetDefaultValue, which uses the parent variable's attribute base
        /// and otherwise gives null.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ItemValues", value); }
        }        
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public BasedOnReference ItemDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ItemDescriptions", value); }
        }
		/// <summary>
		/// Holds the name of a leaf item in the provider's output structure, not an object
		/// reference. The default is the first leaf whose type equals the parent's data type.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"), Description("ItemValues"), DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
            [MethodImpl(MethodImplOptions.NoInlining)] set { this.SetPropertyValue("DataProviderItemValues", value); }
        }
		/// <summary>
		/// The default is the name of the first VARCHAR leaf of the provider's output structure.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"), Description("ItemDescriptions"), DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."), BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        public string DataProviderItemDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
            [MethodImpl(MethodImplOptions.NoInlining)] set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Defaults to true. It is shown for dynamic combo boxes and suggest-enabled Edit controls,
        /// and both of those exporters write it unconditionally.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return this.GetPropertyValue<bool>("SortDescriptions"); }
            [MethodImpl(MethodImplOptions.NoInlining)] set { this.SetPropertyValue("SortDescriptions", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest"), Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return this.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            [MethodImpl(MethodImplOptions.NoInlining)] set { this.SetPropertyValue("FilterOperator", value); }
        }

        [NodePropertyDefinition, DescriptionHelper("Suggest is case-sensitive (edits with suggest only)."), Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        public bool CaseSensitive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("CaseSensitive"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("CaseSensitive", value); }
        }

        /// <summary>
        /// Only SetEditControlInfo exports this, as MaxItems; dynamic combo boxes don't write it.
        /// </summary>
        [NodePropertyDefinition, DescriptionHelper("Maximum number of records used in suggest"), Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DefaultValue(5)]
        public int SuggestMaxItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Visible for dynamic combo, combo and radio controls. It gates EmptyItemText's visibility
        /// and, for combo and radio controls, whether EmptyItemText is exported.
        /// </summary>
        [NodePropertyDefinition, DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes."), Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType"), DefaultValue(false)]
        public bool EmptyItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("EmptyItem"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Visible only while EmptyItem is true on a dynamic combo, combo or radio control. Its
        /// default depends on whether the parent is a filter node.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:EmptyItem"), DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true)."), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<string>("EmptyItemText"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("EmptyItemText", value); }
        }

        #endregion
        #region Common Props For ComboBox

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), Category("Control Info")]
        public string ControlTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<string>("ControlTitle"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ControlTitle", value); }
        }
        #endregion
		#region Common Props For CheckBox and RadioButton

        /// <summary>
        /// IsValid requires a non-empty string here only when ControlType is CheckBox; any value
        /// passes for other control types.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), BaseDesignerNodeValidResolver("ControlType"), Category("Control Info")]
        public string CheckedValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<string>("CheckedValue"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("CheckedValue", value); }
        }
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), BaseDesignerNodeValidResolver("ControlType"), Category("Control Info")]
        public string UncheckValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<string>("UncheckValue"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("UncheckValue", value); }
        }
        #endregion
        #region RadioButton Props

        /// <summary>
        /// Exported as its int value under ControlDirection by radio buttons only.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType"), Category("Control Info")]
        [DefaultValue(SDT_SDTITEM.RadioDirection_Enum.Vertical)]
        public SDT_ATT.RadioDirection_Enum RadioDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<SDT_ATT.RadioDirection_Enum>("RadioDirection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("RadioDirection", value); }
        }
        #endregion

        #region Conditions
        /// <summary>
        /// Its Data text is exported as ControlWhere. It is visible on dynamic combo boxes and on
        /// Edit controls using suggest or descriptions.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType"), Category("Control Info")]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }
        #endregion

        #region Instantiated Attributes
        /// <summary>
        /// Its Data is exported as ControlRestrictedBy whenever the object is non-null, for both
        /// Edit and dynamic combo controls.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { this.SetPropertyValue("InstantiatedAttributes", value); }
        }
        #endregion

        #region Values
        /// <summary>
        /// Fixed value list for combo boxes and radio buttons, exported as the string its
        /// TypeDescriptor converter produces.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}
		#endregion
		#region Default Resolver

		/// <summary>
		/// Supplies defaults for the four properties tagged with a default-value resolver, reading
		/// sibling values from the passed bag rather than from this node. It returns true whenever
		/// it returns at all; an unknown name throws SDPanelDesignerException with the property
		/// name and this node's Path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					BasedOnReference valuesReference = null;
					// Only a variable based on an attribute yields a default, as a new reference
					// to that attribute's key. An attribute parent, or a variable based on
					// anything else, gets null.
					if (this.Parent is VariableNode)
					{
						BasedOnReference parentBasedOn = ((VariableNode)this.Parent).BasedOn;
						if (parentBasedOn != null && parentBasedOn.BasedOn == BasedOnType.Attribute)
							valuesReference = new BasedOnReference(parentBasedOn.ObjKey);
					}

					value = valuesReference;
					break;
				case "DataProviderItemValues":
					DataProvider providerValues = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					// A variable parent without a base is skipped because GetDataType reads the
					// variable's BasedOn. A parent that is neither an attribute nor a variable
					// node makes GetDataType throw.
					if (providerValues != null && !(this.Parent is VariableNode && ((VariableNode)this.Parent).BasedOn == null))
					{
						// Example: a parent of type VARCHAR gets the name of the first VARCHAR
						// leaf of the provider's output structure, or null when no leaf has that
						// type.
						value = this.GetFirstSDTItemByType(providerValues, this.GetDataType((BaseDesignerNode)this.Parent));
					}

					break;
				case "DataProviderItemDescriptions":
					DataProvider providerDesc = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					// Unlike item values, this ignores the parent entirely and needs only a
					// resolvable provider.
					if (providerDesc != null)
					{
						value = GetFirstSDTItemByType(providerDesc, eDBType.VARCHAR);
					}
				
					break;
				case "EmptyItemText":
					// A filter parent gets the first literal and every other parent gets the
					// second.
					if (this.Parent is FilterNode)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					break;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return true;
		}

		/// <summary>
		/// Maps each property tagged with a visibility resolver to a rule over ControlType and its
		/// siblings in the passed bag; any other name throws. CheckedValue's rule is reused by
		/// recursion for ControlTitle and UncheckValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.DataSourceFrom_Enum dataSourceFrom;
			ControlType_Enum controlType;

			switch (propertyName)
			{
				case "InputType":
				case "Suggest":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					// Example: Edit with Suggest No hides these three, and any other Suggest value
					// shows them. The suggest enums are compared as ints.
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && ((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != (int)ATT.Suggest_Enum.No);
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The empty item applies to dynamic combo, combo and radio controls, but not
					// to check boxes or edits.
					return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox ||
						controlType == ControlType_Enum.RadioButton);
				case "EmptyItemText":
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;

					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox ||
						controlType == ControlType_Enum.RadioButton);
				case "ControlTitle":
					// Visible for check boxes, through the CheckedValue rule, and for radio
					// buttons.
					return (this.IsVisibleProperty("CheckedValue", propertyBag) ||
						propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
				case "CheckedValue":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
				case "UncheckValue":
					return this.IsVisibleProperty("CheckedValue", propertyBag);
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					// For Edit controls the data source is ignored, and the property shows when
					// suggest is on or InputType is Descriptions. Otherwise it shows only on a
					// dynamic combo box fed from attributes. For example, DynamicComboBox with
					// DataProvider hides it and shows DataProviderItemValues instead.
					if (controlType == ControlType_Enum.Edit)
						return (int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != (int)ATT.Suggest_Enum.No ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

					return (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					// Unlike ItemValues, suggest alone doesn't show descriptions on an Edit; only
					// InputType Descriptions does.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

					return (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProvider":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// These four appear together, and only for a dynamic combo box whose data
					// comes from a data provider.
					return (controlType == ControlType_Enum.DynamicComboBox && 
						dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					return (controlType == ControlType_Enum.DynamicComboBox);
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.DynamicComboBox || (controlType == ControlType_Enum.Edit && (int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != (int)ATT.Suggest_Enum.No);
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Same rule as ItemValues on Edit controls, but any dynamic combo box shows
					// these whatever its DataSourceFrom.
					return controlType == ControlType_Enum.DynamicComboBox || (controlType == ControlType_Enum.Edit && ((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != (int)ATT.Suggest_Enum.No ||
						propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Checks the properties tagged with a valid resolver; unknown names throw. For ItemValues,
		/// ItemDescriptions and the two check values, a value is required under exactly the
		/// conditions where IsVisibleProperty shows the property, and is otherwise accepted as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.DataSourceFrom_Enum dataSourceFrom;
			ControlType_Enum controlType;

			switch (propertyName)
			{
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					// Names are checked only when the source is a data provider, and a null name
					// passes. Otherwise the name must match a root item of the provider's output
					// structure.
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
						return true;

					if (value == null)
						return true;

					return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, propertyName == "DataProviderItemDescriptions");
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (controlType == ControlType_Enum.Edit)
					{
						// Same condition as the Edit visibility rule for ItemValues, so a shown
						// ItemValues must be set.
						if ((int)propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != (int)ATT.Suggest_Enum.No ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;

						return true;
					}

					// A dynamic combo box fed from attributes needs an item values reference. Fed
					// from a data provider, it relies on DataProviderItemValues instead.
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
						return value != null;

					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;

						return true;
					}

					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
						return value != null;

					return true;
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (controlType != ControlType_Enum.CheckBox)
						return true;

					// For a check box both values must be non-empty strings. A non-string value
					// counts as empty through the as-cast.
					return !String.IsNullOrEmpty(value as string);
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
        #endregion

        #endregion

        #region "Private Methods"
        /// <summary>
        /// Looks up the value's string form among the root items of the provider's output
        /// structure. An unresolved provider counts as containing the item, so validation passes
        /// until a provider is chosen.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
			
            return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem((string)value.ToString()) != null; 
        }

        /// <summary>
        /// Resolves the reference in this designer's model. Null input, or a referenced object that
        /// is not a DataProvider, gives null.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Scans the output structure's root items in the order GetItems returns them and returns
        /// the first leaf name of the given type, or null. Non-leaf items are skipped even when
        /// their type matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
            {
                if (item.IsLeafItem && item.Type == type)
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// An attribute node gives its attribute's own type, and a variable node gives the type of
        /// the typed object behind its base. Any other node kind throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
                return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            
            if (node is VariableNode)
                return ((node as VariableNode).BasedOn as BasedOnReference).GetTypedObject(this.FormDesignerPart.Model).Type;
            
            throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
        }
		
		/// <summary>
		/// Writes the display name of ControlType first, then the keys for that control kind.
		/// Dictionary.Add throws on an existing key, so the dictionary must not already hold any of
		/// these keys and one call per dictionary is the limit. A ControlType outside the five
		/// cases writes only ControlType, with a null value.
		/// </summary>
		internal void SetControlInfoProperties (Dictionary <string,object> properties)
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
		/// Turns the enum into the spaced display name written under ControlType. Unlisted values
		/// give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlTypeValue (ControlType_Enum controlType_Enum)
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
		
		/// <summary>
		/// Dynamic combo boxes export both attribute and data-provider settings, each only when
		/// set. These are followed by filter, sort and empty-item values that are always written,
		/// including EmptyItemText while EmptyItem is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetDynamicComboBoxControlInfo (ref Dictionary <string,object> properties)
	    {
            properties.Add("InputType", (int)this.InputType);

            // Only the two known sources are written, as the strings Attributes or DataProvider.
            // Any other value leaves DataSourceFrom out.
            if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");
            if (this.DataProvider != null)
                properties.Add("DataProvider", this.DataProvider);

	        if (Parameters != null)
	            properties.Add("DataProviderParameters", this.Parameters.Data);

	        // ItemValues is written as the name of the object its key points to, whatever its base
	        // kind. ItemDescriptions is written only when based on an attribute.
	        if (this.ItemValues != null)
	            properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
	        if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
	            properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
	        if (this.DataProviderItemValues != null)
	            properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
	        if (this.DataProviderItemDescriptions != null)
	            properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
	        // Here the condition text is written even when blank, unlike the Edit exporter.
	        if (this.Conditions != null)
	            properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // Enums are written as their underlying int values, while SortDescriptions and
            // EmptyItem are written as bools.
            int filterOperator = (int)this.FilterOperator;
            properties.Add("FilterOperator", filterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);

		}
		
		/// <summary>
		/// Combo boxes write the empty-item text only when EmptyItem is on, and the fixed values in
		/// converter string form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetComboBoxControlInfo (ref Dictionary <string,object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);

			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			
		}
		
		/// <summary>
		/// The check values are written even when null, unlike ControlTitle, which is skipped when
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetCheckBoxControlInfo (ref Dictionary <string,object> properties)
		{	
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}
		
		/// <summary>
		/// Radio buttons write the title, fixed values, direction and empty-item flag, and the
		/// empty-item text only when EmptyItem is on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetRadioButtonControlInfo (ref Dictionary <string,object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}
		
		/// <summary>
		/// Edit controls export Suggest under EditAutocomplete and both enums as ints. Item values
		/// and descriptions are written only when based on an attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetEditControlInfo (ref Dictionary <string,object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// A condition of only whitespace is left out. For example, Data of two spaces trims to
			// empty and adds no ControlWhere.
			if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);
            if (this.InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
            }
            // The suggest settings below are written whether or not Suggest is on.
            int filterOperator = (int)this.FilterOperator;
            properties.Add("FilterOperator", filterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("CaseSensitive", this.CaseSensitive);
        }
		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Returns the typed object behind the parent: a variable's base object looked up by key,
		/// or the attribute of an attribute node. A parent of either kind without a base or
		/// attribute gives null, and any other parent throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn == null)
					return null;
				else
					return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
			}
			if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
					return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				else
					return null;
			}

			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		#endregion

		#region IHelpPagedPart Members

		/// <summary>
		/// Returns a fixed help page id for this node kind.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion
    }
}
