/*
 * Holds the control settings for a parent attribute or variable node in a form designer, stores
 * each setting in the base node's property bag under its own name, and turns them into a flat
 * key/value dictionary for generation. The designer calls IsVisibleProperty, IsValid and
 * GetDefaultValue with a property name and a bag of current values. Each of them switches on the
 * name and reads ControlType, and sometimes Suggest, InputType or DataSourceFrom, from that bag,
 * so what is shown or required depends on the chosen control type. Data-provider defaults and
 * checks resolve the DataProvider reference through the form model and look up leaf items of its
 * output SDT. SetControlInfoProperties writes the control type and then calls one per-type helper,
 * and every key goes in through Dictionary.Add, so each key may be added only once per dictionary.
 */
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("ControlInfo", false,
		"LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IGetTypedObject
	{
		#region Properties

		/// <summary>
		/// Most visibility and validity rules below read this value from the bag before anything
		/// else. Adding or renaming an enum member therefore touches IsVisibleProperty, IsValid,
		/// GetControlTypeValue and the switch in SetControlInfoProperties.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[System.ComponentModel.Description("")]
		public ControlType_Enum ControlType
		{
			// The string key must match the names used in the resolver switches and in the
			// dependency lists of the attributes, because every rule looks values up by that name.
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than NotApply turns on the suggest-related
		/// properties (SortDescriptions, SuggestMaxItems, CaseSensitive, FilterOperator,
		/// Conditions, InstantiatedAttributes, ItemValues) for an Edit.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply)]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only for Edit. The value Descriptions makes ItemDescriptions visible and required,
		/// and also enables ItemValues, Conditions and InstantiatedAttributes, even when Suggest is
		/// NotApply.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. The value DataProvider shows DataProvider, Parameters
		/// and the two DataProvider item fields, and hides ItemValues and ItemDescriptions, so the
		/// two sets never appear together.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The reference is turned into an object by KBObjectReferenceToDataProvider. When it is
		/// unset or names something that is not a DataProvider, the item defaults become null and
		/// the item validation passes.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Its visibility follows the same rule as DataProvider: a DynamicComboBox whose
		/// DataSourceFrom is DataProvider.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from the ItemValues branch of GetDefaultValue, which copies the parent
		/// variable's KB-object based-on key. IsValid requires it to be non-null in the same cases
		/// in which it is visible.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemValues
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required (non-null) for an Edit with InputType Descriptions, and for a DynamicComboBox
		/// that does not use a DataProvider; in every other case any value passes.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the DataProvider's output SDT. The default is the first
		/// leaf whose type equals the parent's data type, and validation checks that the name
		/// exists under the SDT root.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[System.ComponentModel.Description("ItemValues")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Its default is the first VARCHAR leaf of the output SDT, whatever the parent's type is.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[System.ComponentModel.Description("ItemDescriptions")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Visible for every DynamicComboBox, and for an Edit whose Suggest is not NotApply. Both
		/// generation paths write it as ControlSortDescription.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Filter operator used to select suggest options.")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written as MaxItems, and only on the Edit generation path.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Maximum number of records used in suggest")]
		[System.ComponentModel.DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Visible for DynamicComboBox, ComboBox and RadioButton. Combo box and radio output add
		/// EmptyItemText only when this is true, whereas dynamic combo output always writes both
		/// keys.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Visible only while EmptyItem is true. Its default text key depends on whether the parent
		/// is a FilterNode.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For a CheckBox, IsValid rejects null, empty or non-string values; for the other control
		/// types any value passes.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[System.ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Written as a string through its TypeDescriptor converter for ComboBox and RadioButton
		/// controls.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}


		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true for each of the four handled names, and the out value may be null. Any
		/// other name throws, so giving another property a BaseDesignerNodeDefaultValueResolver
		/// attribute needs a new branch here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "DataProviderItemValues")
			{
				// Reads DataProvider from the supplied bag rather than from this node's property,
				// so the default follows the values the caller passes in.
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));

				value = null;

				if (dataProvider != null)
				{
					// GetDataType throws unless Parent is an AttributeNode or a VariableNode.
					// Example: a parent attribute of type VARCHAR gives the name of the first
					// VARCHAR leaf of the output SDT.
					Jalnora.Genexus.Common.eDBType dbType = this.GetDataType((BaseDesignerNode)Parent);

					value = GetFirstSDTItemByType(dataProvider, dbType);
				}

				return true;
			}

			if (propertyName == "ItemValues")
			{
				// Only a VariableNode parent whose BasedOn is a KB object yields a default. An
				// attribute parent, a missing BasedOn or another based-on kind gives null.
				VariableNode variable = Parent as VariableNode;

				if (variable != null)
				{
					if ( variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.KBObject )
					{
						// Builds a new reference from the variable's ObjKey, so ItemValues points
						// at the same object as the variable.
						value = new BasedOnReference(variable.BasedOn.ObjKey);

						return true;
					}
				}
				value = null;

				return true;
			}

			if (propertyName == "DataProviderItemDescriptions")
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));

				value = null;

				if (dataProvider != null)
				{
					// Example: output SDT leaves Id (numeric) and Name (VARCHAR) give "Name", even
					// when the parent is numeric.
					value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
				}

				return true;
			}

			if (propertyName == "EmptyItemText")
			{
				// A FilterNode parent gets a different text key from any other parent. Both
				// branches return true.
				if (Parent is FilterNode)
				{
					value = "GX_AllItems";

					return true;
				}

				value = "GX_EmptyItemText";

				return true;
			}

			// Reached for any property name that has no branch above.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Each case returns whether the named property is shown, judged only from values in the
		/// supplied bag. Names without a case throw, so every property with a
		/// BaseDesignerNodeVisibleResolver attribute needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			ControlType_Enum controlType;
			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.Edit);
				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox);
				// Example: a ComboBox hides ControlTitle, while CheckBox and RadioButton show it.
				case "ControlTitle":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton);
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Needs both EmptyItem true and one of the three list-style types. Example: a
					// ComboBox with EmptyItem false hides the text.
					if (propertyBag.GetPropertyValue<bool>("EmptyItem"))
					{
						return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
					}

					return false;
				// Example: a DynamicComboBox shows it whatever Suggest holds, while an Edit with
				// Suggest NotApply hides it.
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return true;
					}
					return (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply);
				case "SuggestMaxItems":
				case "CaseSensitive":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply);
				case "FilterOperator":
					// The same Edit-with-active-suggest rule as the case above, without the local
					// variable.
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply);
				// Example: an Edit with Suggest NotApply but InputType Descriptions shows both
				// properties; any DynamicComboBox shows them too.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return true;
					}
					if (controlType == ControlType_Enum.Edit)
					{
						return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
					}
					return false;
				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				// Both conditions must hold. A DynamicComboBox reading from Attributes hides
				// these, and so does any other control type.
				case "DataProvider":
				case "Parameters":
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox )
					{
						if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
					}
					return false;
				// Same rule as DataProvider, so the DataProvider item fields appear exactly when a
				// DataProvider can be chosen.
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox )
					{
						if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
					}
					return false;
				// For Edit this matches the Conditions rule. For DynamicComboBox it is the
				// opposite of the DataProvider rule, so ItemValues and DataProviderItemValues are
				// never shown together.
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
					}
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;
				// Unlike ItemValues, an active Suggest alone does not show this for an Edit.
				// Example: an Edit with Suggest on and InputType not Descriptions shows ItemValues
				// but hides ItemDescriptions.
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						return (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
					}
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;
				case "RadioDirection":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
				case "CheckedValue":
				case "UncheckValue":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
				default:
					// Any property name without a case above ends here.
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}

		}

		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Returns false to mark a bad value. Where a property is hidden, the rules return true, so
		/// hidden settings never block the user. Only the six names listed are handled; others
		/// throw.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			ControlType_Enum controlType;
			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					
					// The as-cast makes any non-string value count as empty. Other control types
					// accept any value, including null.
					if (controlType == ControlType_Enum.CheckBox )
					{
						if (! string.IsNullOrEmpty(value as string))
						{
							return true;
						}

						return false;
					}
					return true;
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					// Only checked when the source is a DataProvider, and ControlType is not
					// consulted. A null value passes; a set value must name an item of the output
					// SDT.
					if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					{
						if (value != null)
						{
							// If the DataProvider reference is unset or does not resolve to a
							// DataProvider, the helper returns true.
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false);
						}

						return true;
					}

					return true;
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					{
						if (value != null)
						{
							// The same lookup as for DataProviderItemValues, here with the flag
							// set to true.
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true);
						}

						return true;
					}

					return true;
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						// Required exactly when the property is visible for an Edit: an active
						// Suggest or InputType Descriptions.
						if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NotApply || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}

					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						if (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						{
							// A DynamicComboBox reading from Attributes must have ItemValues; with
							// a DataProvider source the DataProvider item fields take over.
							return (value != null);
						}
					}
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						// Only InputType Descriptions makes descriptions required for an Edit,
						// matching the visibility rule.
						if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}

					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						if (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						{
							return (value != null);
						}
					}
					return true;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// A null DataProvider counts as containing the value, since there is nothing to check.
		/// Otherwise it loads the DataProvider's OutputSDT through the form model, casts it to SDT
		/// and looks value.ToString() up by name under the structure root; the OutputSDT must
		/// resolve to an SDT because the result of the cast is used directly.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}

			return (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null for a null reference, and the as-cast also gives null when the reference
		/// resolves to an object that is not a DataProvider.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}

			return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}

		/// <summary>
		/// Walks the items that Root.GetItems returns, in order, skips those that are not leaves,
		/// and returns the Name of the first leaf whose Type equals the requested type, or null
		/// when none matches. Example: leaves Code and Description with only Description of type
		/// VARCHAR give "Description" for VARCHAR.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem in (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
			{
				object value;

				if (sdtItem.IsLeafItem)
				{
					value = sdtItem.Name;

					if (sdtItem.Type == type)
					{
						return value;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the type from the resolved Attribute object for an attribute parent, and from the
		/// typed object behind BasedOn for a variable parent. Any other node type throws, and
		/// GetDefaultValue depends on this when it computes the DataProviderItemValues default.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((node as AttributeNode).Attribute).GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}

			if (node is VariableNode)
			{
				return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			}

			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
		#endregion

		#region Code generation

		/// <summary>
		/// Adds ControlType as display text first, then calls one helper chosen by the same value.
		/// All writes use Add, so calling this twice on one dictionary, or passing a dictionary
		/// that already holds one of these keys, throws ArgumentException.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(this.ControlType));

			// There is no default branch: an unlisted control type adds only ControlType, whose
			// text is then null.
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
		/// Maps each enum member to its display text; any other value gives null.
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
				default:
					return null;
			}
		}

		/// <summary>
		/// InputType, FilterOperator, SortDescriptions, EmptyItem and EmptyItemText are always
		/// written here. References and conditions are written only when they are set.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);

			// The two checks are exclusive, so DataSourceFrom is added at most once; any other
			// enum value adds no DataSourceFrom key.
			if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}

			if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (DataProvider != null)
			{
				// Writes the name of the referenced object, looked up by key in the model, rather
				// than the reference itself.
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, DataProvider.EntityKey).Name);
			}

			if ( Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.KBObject)
			{
				// As in the edit path, ItemValues is resolved by key only when it is based on a
				// KB object.
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			// Descriptions based on anything other than a KB object are left out of the output.
			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.KBObject)
				{
					properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}

			// These are written as the stored SDT item names, without checking them against the
			// DataProvider.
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
				// Written whenever Conditions is set, even if its text is blank; the Edit path
				// skips blank text.
				properties.Add("ControlWhere", Conditions.Data);
			}

			if ( InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)this.FilterOperator);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("AddEmptyItem", EmptyItem);

			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// EmptyItemText is written only when EmptyItem is true, while AddEmptyItem is always
		/// written.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			if (Values != null)
			{
				// The converter belongs to Values' runtime type, so the text format is whatever
				// that converter produces.
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Check and uncheck values are written as they are, even null; IsValid is what enforces
		/// non-empty values for check boxes.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}

			properties.Add("ControlCheckValue", CheckedValue);

			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}

			if (Values != null)
			{
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}

			// Written as the enum's int value, like the other enum settings.
			properties.Add("ControlDirection", (int)RadioDirection);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Suggest is written as an int under the key EditAutocomplete. Item values and
		/// descriptions are written only when they are based on a KB object.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);

			properties.Add("InputType", (int)InputType);

			if (this.ItemValues != null)
			{
				if (this.ItemValues.BasedOn == BasedOnType.KBObject)
				{
					properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
				}
			}

			if (this.ItemDescriptions != null)
			{
				if (this.ItemDescriptions.BasedOn == BasedOnType.KBObject)
				{
					properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
				}
			}

			if (this.Conditions != null)
			{
				// Blank or whitespace-only text is left out; example: "  " adds no ControlWhere
				// key.
				if (!string.IsNullOrEmpty(this.Conditions.Data.Trim()))
				{
					properties.Add("ControlWhere", this.Conditions.Data);
				}
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			// FilterOperator, MaxItems, ControlSortDescription and CaseSensitive are written for
			// every Edit, whether or not Suggest is active.
			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("MaxItems", SuggestMaxItems);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("CaseSensitive", CaseSensitive);

		}

		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// An attribute parent resolves its Attribute reference through the model. A variable
		/// parent looks its BasedOn key up with KBObject.Get, which differs from GetDataType's
		/// BasedOn.GetTypedObject. A missing reference gives null, and any other parent type
		/// throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject);
				}
				else
				{
					return null;
				}
			}

			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					return (KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject);
				}
				else
				{
					return null;
				}
			}

			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		/// <summary>
		/// Returns a constant, so every ControlInfo node opens the same help page whatever its
		/// control type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
