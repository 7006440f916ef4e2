/*
 * Holds the property sheet of a control-info node and turns its settings into generator
 * properties. Each property is stored by name in the base node's property bag. The designer asks
 * IsVisibleProperty, IsValid and GetDefaultValue about the properties named in their resolver
 * attributes, passing a property bag, so the answers depend on ControlType, Suggest, InputType,
 * DataSourceFrom and EmptyItem. Defaults and validation of the data-provider item fields load the
 * referenced data provider's output SDT from the form's model and look up items in it. At
 * generation time SetControlInfoProperties writes ControlType, then hands the caller's dictionary
 * to exactly one helper chosen by control type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Designer;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), ImageProperties = "ControlType", InternalNameVisible = false)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{

		#region Properties

		#region ControlType	
		/// <summary>
		/// Most visibility and validity rules in this class read this value from the property bag,
		/// so changing it changes which other properties are shown and which must be filled.
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}
		#endregion

		#region Suggest
		/// <summary>
		/// Shown only for Edit controls. Any value other than Disable shows SuggestMaxItems,
		/// CaseSensitive and FilterOperator, and makes ItemValues required for an Edit.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.Disable)]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}
		#endregion

		#region Suggest Options
		#region InputType
		/// <summary>
		/// For an Edit, the Descriptions value shows ItemValues and ItemDescriptions and makes both
		/// required. The Edit and dynamic combo helpers write it as its integer value.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}
		#endregion

		#region DataSourceFrom
		/// <summary>
		/// Shown only for DynamicComboBox. Choosing DataProvider hides the attribute-based
		/// ItemValues and ItemDescriptions and shows DataProvider, Parameters and the two
		/// DataProviderItem fields.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}
		#endregion

		#region DataProvider
		/// <summary>
		/// Resolved against the form's model by KBObjectReferenceToDataProvider. A null reference,
		/// or one that does not resolve to a data provider, gives null item-field defaults and lets
		/// their validation pass.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}
		#endregion

		#region Parameters
		/// <summary>
		/// The dynamic combo helper writes its Data as DataProviderParameters whenever it is not
		/// null.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[NodePropertyDefinition]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}
		#endregion

		#region ItemValues
		/// <summary>
		/// The default resolver key names parent changes. GetDefaultValue derives the value from a
		/// parent variable's BasedOn and gives null for any other parent.
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}
		#endregion

		#region ItemDescriptions
		/// <summary>
		/// Unlike ItemValues, its rules ignore Suggest. For an Edit it is visible and required only
		/// when InputType is Descriptions.
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}
		#endregion

		#region DataProviderItemValues
		/// <summary>
		/// Holds the name of an item in the data provider's output SDT. The default is the first
		/// leaf item whose type matches the parent node's data type. Validation checks that the
		/// name exists at the SDT root.
		/// </summary>
		[Category("Control Info")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}
		#endregion

		#region DataProviderItemDescriptions
		/// <summary>
		/// The default is the first leaf item of VARCHAR type in the output SDT, whatever the
		/// parent's type.
		/// </summary>
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		#endregion

		#region SortDescriptions
		/// <summary>
		/// Default is true. Visible for dynamic combos, and for Edits with suggest enabled. The
		/// Edit and dynamic combo helpers always write it as ControlSortDescription.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}
		#endregion

		#region FilterOperator
		/// <summary>
		/// Written as its integer value by both the Edit and dynamic combo helpers.
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}
		#endregion

		#region CaseSensitive
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}
		#endregion

		#region SuggestMaxItems
		/// <summary>
		/// Default is 5. The Edit helper writes it as MaxItems.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}
		#endregion 
		#endregion

		#region EmptyItem
		/// <summary>
		/// Visible for ComboBox, DynamicComboBox and RadioButton. The combo and radio helpers add
		/// EmptyItemText only when this is true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}
		#endregion

		#region EmptyItemText
		/// <summary>
		/// The default depends on the parent: "GX_AllItems" under a FilterNode, "GX_EmptyItemText"
		/// under any other parent. Shown only when EmptyItem is true for a list-type control.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}
		#endregion

		#region ControlTitle
		/// <summary>
		/// Visible for CheckBox and RadioButton. The ComboBox helper also writes it when it is not
		/// null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}
		#endregion

		#region CheckedValue
		/// <summary>
		/// For a CheckBox, null and empty text are both invalid. For any other control type every
		/// value passes.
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
		#endregion

		#region UncheckValue
		/// <summary>
		/// Same rule as CheckedValue. It is written as ControlUnCheckValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}
		#endregion

		#region RadioDirection
		/// <summary>
		/// Default is Vertical. The radio helper writes it as the integer ControlDirection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}
		#endregion

		#region Conditions
		/// <summary>
		/// The Edit helper writes it only when its Data is not blank after trimming. The dynamic
		/// combo helper writes the Data of any non-null value.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}
		#endregion

		#region InstantiatedAttributes
		/// <summary>
		/// Both the Edit and dynamic combo helpers write its Data as ControlRestrictedBy when it is
		/// not null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}
		#endregion

		#region Values
		/// <summary>
		/// The ComboBox and RadioButton helpers turn it into one string through its TypeDescriptor
		/// converter and write that as ControlValues.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion
		#endregion

		#region INode methods
		/// <summary>
		/// Supplies defaults for the four properties that declare a default resolver. Every handled
		/// case returns true, with value null when nothing can be derived. An unknown name throws,
		/// and the message is formatted with the property name and this node's Path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DataProviderItemValues":
					{
						// Reads DataProvider from the bag that was passed in rather than from this
						// node's own property.
						DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							// GetDataType throws unless the parent is an AttributeNode or
							// VariableNode. The explicit cast also throws if Parent is not a
							// BaseDesignerNode.
							value = GetFirstSDTItemByType(dataProvider, GetDataType((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)Parent));
						}
						return true;
					}
				case "DataProviderItemDescriptions":
					{
						DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							// Descriptions always default to a VARCHAR field.
							value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
						}
						return true;
					}
				case "ItemValues":
					{
						VariableNode variableNode = Parent as VariableNode;
						// Only a parent variable whose BasedOn kind is User yields a default. An
						// attribute parent, a missing BasedOn or any other kind gives null.
						if (variableNode == null || variableNode.BasedOn == null || variableNode.BasedOn.BasedOn != BasedOnType.User)
						{
							value = null;
							return true;
						}
						// Builds a new reference from the parent variable's object key.
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
						return true;
					}
				case "EmptyItemText":
					// The FilterNode check decides which of the two text keys becomes the default.
					if (this.Parent is FilterNode)
					{
						value = "GX_AllItems";
						return true;
					}
					else
					{
						value = "GX_EmptyItemText";
						return true;
					}
				default: throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Visibility comes only from the bag's current values, and any other name throws. For
		/// example, DynamicComboBox with DataSourceFrom DataProvider shows DataProvider, Parameters
		/// and both DataProviderItem fields, and hides ItemValues and ItemDescriptions.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "InputType":
				case "Suggest":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					// The suggest options need both an Edit and a Suggest value other than
					// Disable. An Edit with Suggest Disable hides all three.
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.Disable);
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				case "ItemDescriptions":
					// Visible for an Edit whose InputType is Descriptions, or for a dynamic combo
					// whose source is not DataProvider. Suggest plays no part here.
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
						|| ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider));
				case "ItemValues":
					// Same as ItemDescriptions, except that an Edit also qualifies when suggest is
					// enabled. For example, an Edit with Suggest not Disable shows it for any
					// InputType.
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && ((propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.Disable)
						|| (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)))
						|| ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider));
				case "Conditions":
				case "InstantiatedAttributes":
					// Any dynamic combo qualifies, whatever DataSourceFrom says. An Edit needs
					// suggest enabled or Descriptions input.
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
						|| ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && ((propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.Disable)
						|| (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)));
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider));
				case "SortDescriptions":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) || ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
						(propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.Disable));
				case "EmptyItem":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox) || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
						|| (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
				case "EmptyItemText":
					// Needs both a list-type control and EmptyItem set to true. A ComboBox with
					// EmptyItem false hides the text.
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
						|| propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton) && propertyBag.GetPropertyValue<bool>("EmptyItem");
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "Values":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				default: throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Checks only the properties that declare a valid resolver, and any other name throws. The
		/// required properties must be non-null (non-empty for the checkbox strings) under exactly
		/// the conditions that make them visible. The DataProviderItem fields instead must name an
		/// existing SDT item.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// A control type other than CheckBox never needs these values, so any
						// value passes.
						if (controlType != ControlType_Enum.CheckBox) return true;
						// The as-cast turns a non-string value into null, so such a value fails
						// just like an empty string.
						return !String.IsNullOrEmpty(value as string);
					}
				case "ItemValues":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom_Enum = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
						// An Edit requires a value only when suggest is enabled or InputType is
						// Descriptions. For example, Suggest Disable with another InputType
						// accepts null.
						if (controlType == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.Disable ||
								propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
								return value != null;
							return true;
						}
						// A dynamic combo that takes its items from attributes needs a value.
						// Every other combination accepts null.
						if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom_Enum != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
							return value != null;
						return true;
					}
				case "ItemDescriptions":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom_Enum = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
								return value != null;
							return true;
						}
						if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom_Enum != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
							return value != null;
						return true;
					}
				case "DataProviderItemValues":
					{
						Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom_Enum = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
						// Null, or any source other than DataProvider, is accepted. Otherwise the
						// name must exist in the provider's output SDT.
						if (dataSourceFrom_Enum != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null) return true;
						Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));
						return SDTDataProviderContainsItem(dataProvider, value, false);
					}
				case "DataProviderItemDescriptions":
					{
						Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom_Enum = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom_Enum != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null) return true;
						Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));
						// Uses the same root lookup as DataProviderItemValues. Only the third
						// argument differs.
						return SDTDataProviderContainsItem(dataProvider, value, true);
					}
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		#endregion

		/// <summary>
		/// Returns true when there is no data provider to check against. Otherwise it loads the
		/// OutputSDT object from the form's model and looks up value.ToString() among the SDT
		/// root's items, so the value must be non-null here.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null) return true;

			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT)
				.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// The as-cast yields null when the reference resolves to some other kind of object.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
		{
			if (objectReference == null) return null;
			return (objectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider);
		}

		/// <summary>
		/// Walks the output SDT root's items in the order GetItems returns them. It returns the
		/// name of the first leaf item whose type equals the requested type, or null when none
		/// matches. Items that are not leaves are skipped.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{

			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in ((Jalnora.Genexus.Common.Objects.SDT)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(FormDesignerPart.Model)).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// An attribute parent yields the attribute object's Type, and a variable parent yields the
		/// Type of its BasedOn typed object. Any other node throws.
		/// </summary>
		private eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			if (node is AttributeNode) return ((Jalnora.Genexus.Common.Objects.Attribute)((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model)).Type;
			else if (node is VariableNode) return ((BasedOnReference)(((VariableNode)node).BasedOn)).GetTypedObject(FormDesignerPart.Model).Type;
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		#region Panel setting codeGen
		/// <summary>
		/// Dictionary.Add throws on duplicate keys, so the dictionary passed in must not already
		/// hold ControlType or any key the chosen helper adds. A control type outside the five
		/// cases adds only ControlType, whose value is then null.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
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
				default:
					break;
			}
		}

		/// <summary>
		/// Maps each control type to the text written under ControlType. Any other value gives
		/// null.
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
				default: return null;
			}
		}

		/// <summary>
		/// Writes DataSourceFrom as text only for the Attributes and DataProvider values.
		/// ItemValues is written whenever it is set, while ItemDescriptions needs a BasedOn kind of
		/// User. Item names come from the model object found by each reference's ObjKey.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null) properties.Add("DataProvider", DataProvider);
			if (Parameters != null) properties.Add("DataProviderParameters", Parameters.Data);
			if (ItemValues != null)
			{
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.User)
			{
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (DataProviderItemValues != null) properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null) properties.Add("DPItemDescriptionFieldSpecifier",DataProviderItemDescriptions);
			if (Conditions != null) properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null) properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			// EmptyItemText is added whatever EmptyItem says, unlike in the combo and radio
			// helpers.
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Adds EmptyItemText only when EmptyItem is true. Values is written only when it is not
		/// null.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null) properties.Add("ControlTitle", ControlTitle);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem) properties.Add("EmptyItemText", EmptyItemText);
			if (Values != null) properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Both check values are added even when null. IsValid is what reports empty ones for a
		/// CheckBox.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null) properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		/// <summary>
		/// Writes the radio title, values, direction and empty-item settings. EmptyItemText is
		/// included only when EmptyItem is true.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null) properties.Add("ControlTitle", ControlTitle);
			if (Values != null) properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem) properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// EditAutocomplete carries the integer value of Suggest. Item names are written only for
		/// references whose BasedOn kind is User.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.User)
			{
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if(ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.User)
			{
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			// Calls Trim on Data, so whitespace-only conditions are left out.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator",(int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}
		#endregion

		#region IGetTypedObject
		/// <summary>
		/// Returns the parent's typed object: for a variable, the object found by its BasedOn key;
		/// for an attribute, the referenced attribute object. It returns null when the reference is
		/// missing or the object is not an ITypedObject, and throws for any other parent.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if (((VariableNode)this.Parent).BasedOn == null) return null;
				return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute != null) return ((AttributeNode)this.Parent).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
				else return null;
			}
			else
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion


	}

}
