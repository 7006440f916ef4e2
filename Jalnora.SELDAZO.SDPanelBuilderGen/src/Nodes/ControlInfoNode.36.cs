/*
 * Holds the control-info settings for the attribute or variable node that is this node's parent:
 * control type, suggest, data source, item values and descriptions, empty item, check values and
 * radio layout. Each property is kept in the base node's store by its string name, and the
 * resolver attributes tie each one to the properties it depends on. The designer calls
 * IsVisibleProperty, IsValid and GetDefaultValue with a property bag and a property name. These
 * decide from ControlType, and then from Suggest, InputType or DataSourceFrom, whether a property
 * is shown, whether a value is accepted and what its default is. SetControlInfoProperties later
 * copies the values that fit the chosen control type into a dictionary under output keys.
 * Knowledge base objects are looked up through FormDesignerPart.Model, and an unhandled property
 * name raises SDPanelDesignerException.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), ImageProperties = "ControlType", InternalNameVisible = false)]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// ControlType is the switch for most of the visibility, validity and export decisions
        /// below. Adding or renaming a value means revisiting the switches in IsVisibleProperty,
        /// IsValid, SetControlInfoProperties and GetControlTypeValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[Description("")]
		public ControlType_Enum ControlType
		{
			// Every property reads and writes the base store under a literal name. That string
			// must match the names used in the resolver attributes and in the property bag lookups
			// below, or those lookups will not find the value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than None makes FilterOperator,
		/// CaseSensitive and SuggestMaxItems visible and makes ItemValues required. It is exported
		/// as an integer under EditAutocomplete.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. The Descriptions value shows ItemDescriptions, Conditions
		/// and InstantiatedAttributes and makes ItemValues and ItemDescriptions required. The Edit
		/// and dynamic combo exports write it as an integer.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider item
		/// properties instead.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The chosen data provider drives the defaults and validation of DataProviderItemValues
		/// and DataProviderItemDescriptions. On export it becomes the name of the object found by
		/// its EntityKey.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DataProvider",	value); }
		}

		/// <summary>
		/// Exported as DataProviderParameters in the dynamic combo export only, using the raw Data
		/// text.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default is recomputed when the parent changes, taken from the attribute that the
		/// parent variable is based on. IsValid requires a non-null value in suggest edits,
		/// description edits and attribute-sourced dynamic combos.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemValues
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemValues"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// IsValid requires it for Edit with InputType Descriptions and for attribute-sourced
		/// dynamic combos. Both exports write it only when its BasedOn kind is Attribute.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemDescriptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output SDT. The default is the
		/// first leaf whose type matches the parent's data type, and validation checks that the
		/// name exists in that SDT.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Same as DataProviderItemValues, except that the default is the first VARCHAR leaf
		/// whatever the parent's type is.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. Visible for every dynamic combo and for Edit with suggest on, and
		/// exported as ControlSortDescription by both of those control types.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Visible only for Edit with suggest on, yet the dynamic combo export also writes its
		/// integer value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Exported only for Edit controls, as CaseSensitive.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Defaults to 5 and is exported as MaxItems for Edit controls.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Visible for ComboBox, DynamicComboBox and RadioButton, and exported as AddEmptyItem by
		/// all three of them.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("EmptyItem"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default is recomputed on a parent change, and it depends on whether the parent is a
		/// FilterNode. It is visible only while EmptyItem is true.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("EmptyItemText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Visible for CheckBox and RadioButton, but the ComboBox export also writes it when it is
		/// not null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ControlTitle"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For CheckBox controls it must be a non-empty string, or IsValid rejects it. It is
		/// exported as ControlCheckValue even when it is null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("CheckedValue"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// For CheckBox controls it must be a non-empty string. It is exported as
		/// ControlUnCheckValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("UncheckValue"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Exported for radio buttons as an integer under ControlDirection.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Exported as ControlWhere. The Edit export skips it when its text is blank.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Exported as ControlRestrictedBy by the Edit and dynamic combo exports when it is not
		/// null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// The static value list for ComboBox and RadioButton. It is exported as the string
		/// produced by the TypeDescriptor converter of its runtime type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Each handled name returns true even when value ends up null, so null here means "no
		/// default" and is not a failure. Any name without a branch throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only a parent VariableNode based on an Attribute yields a default. Any other parent,
			// including an AttributeNode, gets null.
			if(propertyName == "ItemValues")
			{
				if(((Parent as VariableNode) != null) && ((Parent as VariableNode).BasedOn != null) && ((Parent as VariableNode).BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute))
				{
					// For example, a parent variable based on an attribute gets a BasedOnReference
					// built from that attribute's ObjKey.
					value = new BasedOnReference((Parent as VariableNode).BasedOn.ObjKey);
		            return true;
				}
	            value = null;
	            return true;
	        }
	        if(propertyName == "DataProviderItemValues")
			{
				// Reads DataProvider from the supplied bag instead of the node's own property, so
				// the default follows the value currently being edited.
				KBObjectReference kbObjectReference = properties.GetPropertyValue<KBObjectReference>("DataProvider");
	            DataProvider dataProvider = KBObjectReferenceToDataProvider(kbObjectReference);
	            value = null;
	            // Skips a parent variable that has no BasedOn, because GetDataType dereferences
	            // vari.BasedOn and would fail on it.
	            if(dataProvider != null && !((Parent is VariableNode) && (Parent as VariableNode).BasedOn == null))
				{
					// GetDataType throws for a parent that is neither an AttributeNode nor a
					// VariableNode. The result is null when no leaf has that type.
					Jalnora.Genexus.Common.eDBType type = GetDataType(Parent as BaseDesignerNode);
	                value = GetFirstSDTItemByType(dataProvider, type);
	            }
	            return true;
	        }
	        if(propertyName == "DataProviderItemDescriptions")
			{
				KBObjectReference kbObjectReference = properties.GetPropertyValue<KBObjectReference>("DataProvider");
	            DataProvider dataProvider = KBObjectReferenceToDataProvider(kbObjectReference);
	            value = null;
	            if(dataProvider != null)
				{
	                // Description items always look for a VARCHAR leaf, whatever the parent's
	                // type.
	                value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
	            }
	            return true;
	        }
	        if(propertyName == "EmptyItemText")
			{
				// The two literal strings are returned as they stand. A FilterNode parent gets the
				// first one and every other parent gets the second.
				if((Parent as FilterNode) != null)
	            {
					value = "GX_AllItems";
	                return true;
	            }
	            value = "GX_EmptyItemText";
	            return true;
	        }
	        // Reached when a DefaultValueResolver attribute names a property with no branch above.
	        // The message carries the property name and the node's Path.
	        throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Decides from the values in propertyBag, not from this node's stored properties, so
		/// pending edits in the bag take effect right away. Names without a case throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				// The check values only make sense for check boxes.
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				case "CheckedValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				// The radio layout applies only to RadioButton.
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				// Suggest and InputType belong to Edit controls only.
				case "Suggest":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

				// The source choice applies only to dynamic combos.
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;

				// For Edit, shown when suggest is on or InputType is Descriptions. For a dynamic
				// combo, shown unless the data comes from a DataProvider. Example: Edit with
				// Suggest None and an InputType other than Descriptions stays hidden.
				case "ItemValues":
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.Edit:
							if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)
							{
								return true;
							}
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
						case ControlType_Enum.DynamicComboBox:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// Like ItemValues, except that turning suggest on alone does not show it for Edit.
				case "ItemDescriptions":
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
						case ControlType_Enum.DynamicComboBox:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// These four properties are the exact complement of ItemValues and
				// ItemDescriptions within a dynamic combo, shown only when DataSourceFrom is
				// DataProvider.
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProvider":
				case "Parameters":
					if(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.DynamicComboBox)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

				// The same three control types decide EmptyItemText below, after its EmptyItem
				// check.
				case "EmptyItem":
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.ComboBox:
						case ControlType_Enum.DynamicComboBox:
						case ControlType_Enum.RadioButton:
							return true;
					}
					return false;

				// EmptyItem false hides the text whatever the control type is.
				case "EmptyItemText":
					if(!propertyBag.GetPropertyValue<bool>("EmptyItem"))
					{
						return false;
					}
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.ComboBox:
						case ControlType_Enum.DynamicComboBox:
						case ControlType_Enum.RadioButton:
							return true;
					}
					return false;

				// Shown only for Edit with a Suggest other than None.
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					if(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None;

				// Dynamic combos always show it, and Edit shows it only with suggest on.
				case "SortDescriptions":
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.DynamicComboBox:
							return true;
						case ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None;
					}
					return false;

				// Uses the same rule as ItemValues for Edit, but a dynamic combo always shows
				// these, whatever its data source.
				case "InstantiatedAttributes":
				case "Conditions":
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.DynamicComboBox:
							return true;
						case ControlType_Enum.Edit:
							if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)
							{
								return true;
							}
							return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					}
					return false;

				// Only controls with a fixed value list show Values.
				case "Values":
					switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
					{
						case ControlType_Enum.ComboBox:
						case ControlType_Enum.RadioButton:
							return true;
					}
					return false;

				// CheckBox and RadioButton show a title and the other control types hide it.
				case "ControlTitle":
					if(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
			}
			// Reached when a VisibleResolver attribute names a property with no case above.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns true whenever the rule does not apply to the current control type or source, so
		/// a hidden or unrelated property never blocks. Each checked branch mirrors the visibility
		/// rule of the same name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// For a CheckBox, a null, an empty string or a non-string value (which "as string"
			// turns into null) is rejected.
			if(propertyName == "CheckedValue" || propertyName == "UncheckValue")
			{
				if(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
					return true;
				// For example, a CheckBox with CheckedValue "" is invalid, while a ComboBox
				// accepts "".
				return !string.IsNullOrEmpty(value as string);
			}
			// Requires a non-null reference in exactly the cases where IsVisibleProperty shows
			// ItemValues.
			if(propertyName == "ItemValues")
			{
				switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
				{
					case ControlType_Enum.Edit:
						if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None
							|| propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					case ControlType_Enum.DynamicComboBox:
						if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
							return value != null;
						return true;
				}
				return true;
			}
			// Edit requires it only for InputType Descriptions, and an attribute-sourced dynamic
			// combo always requires it.
			if(propertyName == "ItemDescriptions")
			{
				switch(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType"))
				{
					case ControlType_Enum.Edit:
						if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					case ControlType_Enum.DynamicComboBox:
						if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
							return value != null;
						return true;
				}
				return true;
			}
			// A null value passes, and so does any source other than DataProvider. Otherwise the
			// item name must exist in the provider's output SDT.
			if(propertyName == "DataProviderItemValues")
			{
				if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					if(value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				return true;
			}
			// Uses the same check as DataProviderItemValues but passes true as the last argument.
			if(propertyName == "DataProviderItemDescriptions")
			{
				if(propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					if(value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				return true;
			}
			// This message carries only the property name, unlike the two resolver errors above.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Looks up the value's string form as an item name under the root of the SDT that the data
		/// provider's OutputSDT property references.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, Boolean searchOnlyChar)
		{
			// A data provider that is not set or does not resolve counts as valid, so validation
			// waits until one is chosen.
			if (dataProvider == null)
			{
				return true;
			}
			// Resolves the OutputSDT reference through the model, casts it to SDT and looks the
			// name up with Root.GetItem. A non-null result means the item exists.
			return (((dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT")
				.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT)
				.SDTStructure.Root).GetItem(value.ToString()) != null);
		}

		/// <summary>
		/// A null reference gives null, and so does a reference whose object is not a DataProvider,
		/// because of the "as" cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
            // The lookup goes through the current FormDesignerPart.Model, so it depends on this
            // node being attached to a form designer part.
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}

		/// <summary>
		/// Returns the Name of the first leaf item, in the order Root.GetItems gives, whose Type
		/// equals the requested type, or null when none matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			// Example: with leaf items A of another type and then B and C of the requested type,
			// the loop returns B's name.
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem sdt in (dataProvider
                .GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT")
                .GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT)
                .SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
			{
				// Only leaf items are compared, so items that are not leaves are never picked.
				if (sdt.IsLeafItem)
				{
					if (sdt.Type == type)
					{
						return sdt.Name;
					}
				}
			}
			// null here leaves the default value unset in GetDefaultValue.
			return null;
		}

		/// <summary>
		/// Gets the database type of the attribute or variable that the node represents. Callers
		/// must not pass a variable without a BasedOn, which GetDefaultValue filters out first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			// An attribute node gets its type from the Attribute object loaded from the model.
			if(node is AttributeNode)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return att.Type;
			}
			else if (node is VariableNode)
			{
				VariableNode vari = (node as VariableNode);
				// A variable node takes its type from the object that its BasedOn resolves to,
				// cast to ITypedObject.
				Jalnora.Genexus.Common.ITypedObject typedObject = (Jalnora.Genexus.Common.ITypedObject)vari.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				return typedObject.Type;
			}
			// Any other node type, including null, cannot supply a type.
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Fills the output dictionary for this control. The ControlType entry is always written
		/// first and the remaining keys depend on the type. Dictionary.Add throws on a duplicate
		/// key, so the caller's dictionary must not already hold any of these keys.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			// Writes the display string, not the enum value, and it is null for a type
			// GetControlTypeValue does not list.
			properties.Add("ControlType", GetControlTypeValue(ControlType));
			switch (ControlType)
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
				// Any other control type exports only its ControlType entry.
				default:
					break;
			}

		}

		/// <summary>
		/// Maps each supported control type to the display string written under ControlType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
			// An unlisted value yields null instead of throwing.
			return null;
		}

		/// <summary>
		/// Writes values for the dynamic combo from the stored properties, whatever their
		/// visibility, so an attribute-sourced combo can still carry DataProvider keys that are
		/// set. Unlike ComboBox and RadioButton, EmptyItemText is always written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// InputType is written as its integer value.
			properties.Add("InputType", (int)InputType);
			// DataSourceFrom is written as a literal name, and other values produce no entry.
			if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			// Exports the name of the object found by the reference's EntityKey in the model, not
			// the reference itself.
			if (this.DataProvider != null)
			{
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, DataProvider.EntityKey).Name);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			// The item value attribute is exported by the name of the object its ObjKey points to.
			if (ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			// Descriptions are exported only when based on an Attribute.
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			if (Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			// These four entries are written whatever the other settings are, so the keys always
			// exist for a dynamic combo.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			// Written even when EmptyItem is false, and null is possible.
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Writes the title, the empty item settings and the serialized value list for a static
		/// combo box.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			// The flag is always written, but the text only when the flag is true.
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			if (Values != null)
			{
				// Serialization goes through the TypeDescriptor converter for the runtime type of
				// Values, so the output format is the one that converter produces.
				properties.Add("ControlValues", (TypeDescriptor.GetConverter(Values).ConvertToString(Values)));
			}
		}

		/// <summary>
		/// Writes the title and both check values. Null check values are added as null entries,
		/// since IsValid is what rejects empty ones.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			// Both keys are written for every CheckBox, even when a value is null.
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue); 
		}

		/// <summary>
		/// Writes the title, the value list, the direction and the empty item settings for a radio
		/// button.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			if (Values != null)
			{
				properties.Add("ControlValues", (TypeDescriptor.GetConverter(Values).ConvertToString(Values)));
			}
			// The direction enum is stored as its integer value.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Writes suggest and input settings for an edit, including the suggest-only keys, which
		/// are written even when Suggest is None.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// The Suggest setting goes out under the EditAutocomplete key as an integer.
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			// Item value and description attributes are exported by name only when based on an
			// Attribute, and other BasedOn kinds are left out.
			if (ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			// Conditions made only of whitespace are left out, and a non-blank text is written
			// without trimming.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);	
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			// These four entries are written for every Edit, even when suggest is off.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		/// <summary>
		/// Gets the typed object behind the parent: the variable's BasedOn target or the attribute
		/// itself. It returns null when that reference is missing and throws for any other parent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypedObject()
		{
			// For a variable, the object comes from the model by BasedOn.ObjKey, and an object
			// that is not an ITypedObject also gives null.
			if ((Parent as VariableNode) != null)
			{
				if (((Parent as VariableNode).BasedOn) != null)
				{
					return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				return null;
			}
			else if ((Parent as AttributeNode) != null)
            {
				// For an attribute node, its Attribute reference is resolved through the model.
				if ((Parent as AttributeNode).Attribute != null)
					return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				return null;
            }
			// Any other parent, including none, cannot supply type information.
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20028;

		}
	}
}
