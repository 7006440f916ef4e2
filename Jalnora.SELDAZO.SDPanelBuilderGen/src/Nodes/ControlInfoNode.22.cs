/*
 * Holds the control settings of a designer node that sits under an attribute or variable node,
 * such as control type, suggest behaviour, value lists and where a dynamic combo gets its items.
 * Each property is stored in the base node's property bag by its name. The resolver attributes
 * list the properties each visibility, validity or default answer depends on, and
 * IsVisibleProperty, IsValid and GetDefaultValue compute those answers, mostly from ControlType,
 * Suggest, InputType and DataSourceFrom. SetControlInfoProperties flattens the settings into a
 * string-keyed dictionary, dispatching on ControlType to one helper per control kind. Several
 * helpers resolve objects through FormDesignerPart.Model, so the node must be attached to a
 * designer part before they run.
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
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, @"LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// Master switch for the node: nearly every visibility and validity rule below first reads
		/// this value from the bag.
		/// </summary>
		[Description("")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ControlInfoNode.ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Any value other than No counts as suggest enabled in the visibility and validity rules,
		/// which compare only against No.
		/// </summary>
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Chooses between attribute-based items and a data provider for dynamic combos; with the
		/// DataProvider value, ItemValues and ItemDescriptions are hidden and always valid, and the
		/// DataProvider-prefixed properties take over.
		/// </summary>
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Shown only for a dynamic combo whose DataSourceFrom is DataProvider. Its output SDT is
		/// what the DataProvider-prefixed item properties are matched against.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Default comes from GetDefaultValue: the parent variable's BasedOn attribute when there
		/// is one, otherwise null.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT, not an attribute reference.
		/// Its default is the first leaf item whose type matches the parent's data type.
		/// </summary>
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Default is the first leaf item of VARCHAR type in the data provider's output SDT,
		/// whatever the parent's type.
		/// </summary>
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written to the output under the key MaxItems, and only for Edit controls.
		/// </summary>
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Default depends on the parent: a FilterNode gets "GX_AllItems", any other parent gets
		/// "GX_EmptyItemText".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Required, non-empty, only when ControlType is CheckBox. For other control types any
		/// value passes IsValid.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Serialized to a string through its TypeDescriptor converter when combo box or radio
		/// button output is built.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Computes defaults for the four properties that name this node as their default resolver.
		/// Each handled name returns true, even when the computed value is null; any other name
		/// throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Null when the parent is not a designer node. The type checks below are then false,
			// so ItemValues falls back to null.
			BaseDesignerNode typedNode = this.Parent as BaseDesignerNode;

			if(propertyName == "ItemValues")
			{
				if(typedNode is VariableNode)
				{
					VariableNode node = typedNode as VariableNode;
					// Only a variable based on an attribute supplies a default. A variable based
					// on anything else, or an attribute parent, gets null.
					if(null != node.BasedOn  && node.BasedOn.BasedOn == BasedOnType.Attributes)
					{
						value = new BasedOnReference(node.BasedOn.ObjKey);
						return true;
					}
				}
				value = null;
				return true;
			}
			if(propertyName == "DataProviderItemValues")
			{
				// The data provider is read from the same bag being resolved, so a newly picked
				// DataProvider is seen before it is stored on the node.
				DataProvider dataProvider = KBObjectReferenceToDataProvider(
					properties.GetPropertyValue<KBObjectReference>("DataProvider"));

				value = null;
				VariableNode variableParent = typedNode as VariableNode;
				// A variable parent without BasedOn is skipped because GetDataType dereferences
				// BasedOn. A parent that is neither an attribute nor a variable makes GetDataType
				// throw.
				if (dataProvider != null && (variableParent == null || variableParent.BasedOn != null))
				{
					value = GetFirstSDTItemByType(dataProvider, GetDataType(typedNode));
				}
				return true;
			}
			if(propertyName == "DataProviderItemDescriptions")
			{
				DataProvider dataProvider = KBObjectReferenceToDataProvider(
					properties.GetPropertyValue<KBObjectReference>("DataProvider"));

				value = null;
				if (dataProvider != null)
				{
					// Descriptions always look for a character item, for example the first leaf of
					// type VARCHAR in the output SDT.
					value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
				}
				return true;
			}
			if(propertyName == "EmptyItemText")
			{
				if(typedNode is FilterNode)
				{
					value = "GX_AllItems";
				}
				else
					value = "GX_EmptyItemText";
				return true;
			}
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		
		/// <summary>
		/// Decides whether the property grid shows a property. Each case reads only the bag values
		/// the property's visible resolver lists, and an unhandled name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ControlInfoNode.ControlType_Enum controlType;
			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;
			switch(propertyName)
			{
				// DataSourceFrom matters only for dynamic combos, since only they can draw items
				// from a data provider.
				case "DataSourceFrom":
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox;
				// Visible for any dynamic combo, and for an Edit only while Suggest is not No.
				case "SortDescriptions":
				if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					return true;
				}
				if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") != ControlInfoNode.ControlType_Enum.Edit)
				{
					return false;
				}
				return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
				case "CheckedValue":
				case "UncheckValue":
				// CheckedValue and UncheckValue appear only for check boxes, the only case where
				// IsValid enforces them.
				return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox);
				case "Suggest":
				case "InputType":
				return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit);
				case "RadioDirection":
				return (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton);
				// A title applies to check boxes and radio buttons only. Combo box output also
				// writes ControlTitle when it is set, even though the grid hides it there.
				case "ControlTitle":
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				return controlType == ControlInfoNode.ControlType_Enum.CheckBox || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
				case "Values":
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				return controlType == ControlInfoNode.ControlType_Enum.ComboBox || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
				case "EmptyItem":
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				return controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox || controlType == ControlInfoNode.ControlType_Enum.ComboBox || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
				// EmptyItemText needs EmptyItem switched on as well as a control type that
				// supports an empty item. With EmptyItem false it is hidden for every control
				// type.
				case "EmptyItemText":
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
				{
					return false;
				}
				return controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox || controlType == ControlInfoNode.ControlType_Enum.ComboBox || controlType == ControlInfoNode.ControlType_Enum.RadioButton;
				// Dynamic combos always show filtering conditions. An Edit shows them when suggest
				// is on or when InputType is Descriptions.
				case "Conditions":
				case "InstantiatedAttributes":
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					return true;
				}
				if (controlType != ControlInfoNode.ControlType_Enum.Edit)
				{
					return false;
				}
				if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No)
				{
					return true;
				}
				return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				// For an Edit, suggest or a Descriptions input type makes ItemValues relevant. For
				// a dynamic combo it is hidden once the data provider source is chosen, because
				// DataProviderItemValues replaces it.
				case "ItemValues":
				dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				if (controlType == ControlInfoNode.ControlType_Enum.Edit)
				{
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				}
				if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				}
				return false;
				// Unlike ItemValues, suggest alone does not show ItemDescriptions on an Edit;
				// InputType must be Descriptions.
				case "ItemDescriptions":
				dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				if (controlType == ControlInfoNode.ControlType_Enum.Edit)
				{
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				}
				if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				}
				return false;
				// The four data-provider properties share one rule: the control is a dynamic combo
				// and its source is DataProvider.
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
				case "DataProvider":
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				if (controlType != ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					return false;
				}
				return dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				// Suggest tuning options apply only to an Edit with suggest enabled.
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
				if (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") != ControlInfoNode.ControlType_Enum.Edit)
				{
					return false;
				}
				return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
			}
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Validates a proposed value against the current bag. It mirrors IsVisibleProperty, so a
		/// property is required only where it would be shown. Unhandled names throw.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ControlInfoNode.ControlType_Enum controlType;
			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom;
			// For a check box, null, an empty string or a value that is not a string all fail. Any
			// other control type accepts anything.
			if (propertyName == "CheckedValue" || propertyName == "UncheckValue")
			{
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				if (controlType != ControlInfoNode.ControlType_Enum.CheckBox)
				{
					return true;
				}
				return !string.IsNullOrEmpty(value as string);
			}
			if (propertyName == "ItemValues")
			{
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				DataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				if (controlType == ControlInfoNode.ControlType_Enum.Edit)
				{
					// With suggest on, an Edit needs a value attribute whatever InputType is.
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No )
					{
						return value != null;
					}
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") != Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
					{
						return true;
					}
					return value != null;
				}
				// A dynamic combo using a data provider ignores ItemValues, so null passes; with
				// the attribute source it must be set.
				if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					{
						return true;
					}
					return value != null;
				}
				return true;
			}
			if (propertyName == "ItemDescriptions")
			{
				controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				DataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				if (controlType == ControlInfoNode.ControlType_Enum.Edit)
				{
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") != Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
					{
						return true;
					}
					return value != null;
				}
				if (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox)
				{
					if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					{
						return true;
					}
					return value != null;
				}
				return true;
			}
			// Checked only when the source is DataProvider and a value was entered. The name must
			// then match an item at the root of the provider's output SDT; a missing provider
			// passes.
			if (propertyName == "DataProviderItemValues")
			{
				DataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				if (DataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
				{
					return true;
				}
				return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
			}
			if (propertyName == "DataProviderItemDescriptions")
			{
				DataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				if (DataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
				{
					return true;
				}
				return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
			}
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
		}
		
		/// <summary>
		/// Returns true when no data provider is given. Otherwise it looks up the value's string
		/// form as a root item name of the output SDT.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if(dataProvider == null) return true;
			
			// Assumes the provider has an OutputSDT reference that resolves to an SDT in the
			// current model.
			Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			return outputSdt.SDTStructure.Root.GetItem(value.ToString()) != null;
		}
		
		/// <summary>
		/// A null reference gives null, and so does a reference whose object is not a DataProvider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}
		
		/// <summary>
		/// Scans the root items of the provider's output SDT in order and returns the name of the
		/// first leaf item of the given type. For example, with root items Id (numeric leaf) and
		/// Name (VARCHAR leaf), asking for VARCHAR returns "Name". If nothing matches it returns
		/// null. Callers pass a non-null provider.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			foreach(Jalnora.Genexus.Common.Parts.SDT.SDTItem item in outputSdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
			{
				if(item.Type == type && (item.IsLeafItem))
				{
					return item.Name;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets the data type of the parent's underlying definition: the attribute object for an
		/// attribute node, or the typed object behind BasedOn for a variable node. Any other node
		/// kind throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			Jalnora.Genexus.Common.ITypedObject typed = null;
			if (node is AttributeNode)
			{
				AttributeNode attributeNode = node as AttributeNode;
				typed = attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (node is VariableNode)
			{
				VariableNode attributeNode = node as VariableNode;
				// BasedOn must be non-null here; GetDefaultValue checks this before calling.
				typed = attributeNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
			}
			else
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
			}
			
			return typed.Type;
		}
		
		/// <summary>
		/// Writes the settings into the caller's dictionary. Dictionary.Add throws on a duplicate
		/// key, so the dictionary must not already hold any of the keys written. ControlType is
		/// always added; an enum value outside the five handled cases is added as null and adds
		/// nothing more.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(this.ControlType));
			switch (this.ControlType)
			{
					case ControlInfoNode.ControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
					break;
					case ControlInfoNode.ControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
					case ControlInfoNode.ControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;
					case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
					case ControlInfoNode.ControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
					break;
			}
		}
		
		/// <summary>
		/// Maps each control type to the display string written under the ControlType key. Values
		/// not listed give null.
		/// </summary>
		private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
		{
			switch (controlType_Enum)
			{
				case ControlInfoNode.ControlType_Enum.CheckBox:
				return "Check Box";
				case ControlInfoNode.ControlType_Enum.ComboBox:
				return "Combo Box";
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				return "Dynamic Combo Box";
				case ControlInfoNode.ControlType_Enum.Edit:
				return "Edit";
				case ControlInfoNode.ControlType_Enum.RadioButton:
				return "Radio Button";
			}
			return null;
		}
		
		/// <summary>
		/// Writes the dynamic combo settings. Object references are written only when set, while
		/// FilterOperator, sort, the empty-item flag and EmptyItemText are always written.
		/// EmptyItemText is written even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);
			// A DataSourceFrom value other than these two adds no DataSourceFrom key.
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
			// The attribute name is looked up from the reference's ObjKey in the model. Unlike the
			// ItemDescriptions check below and the Edit helper, this does not check BasedOn.
			if (this.ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}
			// Only attribute-based description references are written, since the name comes from
			// looking up ObjKey as a model object.
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}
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
		/// Static combo output: an optional title, the empty-item flag, the empty-item text only
		/// when that flag is on, and the value list converted to text.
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
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
		}
		/// <summary>
		/// The check and uncheck values are always added, even when null. IsValid is what requires
		/// them for check boxes.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if ((this.ControlTitle != null))
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}
			
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}
		
		/// <summary>
		/// Same shape as the combo box output, plus the direction written as its enum's integer
		/// value.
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
			
			if(this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
		}
		
		/// <summary>
		/// Writes Edit settings. Suggest becomes EditAutocomplete and InputType is written as its
		/// integer value. Item references are written only when they are attribute-based.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
			
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}
			
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attributes)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}
			
			// Conditions made only of whitespace are left out, so an empty ControlWhere is never
			// written for an Edit.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}
			
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			
			// These four are written whether or not suggest is enabled.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}
		
		/// <summary>
		/// Returns the object that gives this control its type. For a variable parent this is the
		/// model object named by BasedOn's ObjKey, for an attribute parent the referenced
		/// attribute. A missing reference gives null, and any other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode variableNode = this.Parent as VariableNode;
				if (variableNode.BasedOn == null)
				{
					return null;
				}
				// Resolved through KBObject.Get by ObjKey rather than through
				// BasedOn.GetTypedObject as GetDataType does, so the result is null when that
				// object does not implement ITypedObject.
				return KBObject.Get(this.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
			}
			if (this.Parent is AttributeNode)
			{
				AttributeNode attributeNode = this.Parent as AttributeNode;
				if (attributeNode.Attribute == null)
				{
					return null;
				}
				return attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
			}
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
