/*
 * Describes the input control attached to an attribute or variable node in the panel designer:
 * which kind of control it is, where its items come from, and how suggest, empty-item and check
 * values behave. Every property is read from and written to the node's property bag by name. The
 * resolver attributes route visibility, validity and default-value queries to IsVisibleProperty,
 * IsValid and GetDefaultValue, which read sibling values from a supplied property bag, so nearly
 * every answer hinges on ControlType. SetControlInfoProperties later flattens the current settings
 * into a string-keyed dictionary whose keys depend on the control type. Every lookup of
 * attributes, data providers and SDTs goes through FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using static Jalnora.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = nameof(ControlType))]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties

		/// <summary>
		/// Drives nearly everything else: most visibility and validity rules below, and the choice
		/// of export method in SetControlInfoProperties, branch on this value.
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition]
		public ControlType_Enum ControlType { get { return GetPropertyValue<ControlType_Enum>("ControlType"); } set { this.SetPropertyValue("ControlType", value); } }

		/// <summary>
		/// Shown only for Edit controls; any value other than None also makes the suggest options
		/// FilterOperator, CaseSensitive and SuggestMaxItems visible.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		[DefaultValue(Suggest_Enum.None)]
		public Suggest_Enum Suggest { get { return GetPropertyValue<Suggest_Enum>("Suggest"); } set { this.SetPropertyValue("Suggest", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		public InputType_Enum InputType { get { return GetPropertyValue<InputType_Enum>("InputType"); } set { this.SetPropertyValue("InputType", value); } }

		/// <summary>
		/// Only visible for DynamicComboBox; choosing DataProvider swaps the attribute-based item
		/// properties for the data-provider ones.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		[DefaultValue(DataSourceFrom_Enum.Attributes)]
		public DataSourceFrom_Enum DataSourceFrom { get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); } set { this.SetPropertyValue("DataSourceFrom", value); } }

		/// <summary>
		/// The resolver lists only DataSourceFrom, but IsVisibleProperty also requires ControlType
		/// to be DynamicComboBox before showing this reference.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { this.SetPropertyValue("DataProvider", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(DataSourceFrom))]
		public ObjectParametersType Parameters { get { return GetPropertyValue<ObjectParametersType>("Parameters"); } set { this.SetPropertyValue("Parameters", value); } }

		/// <summary>
		/// Default comes from GetDefaultValue: when the parent variable is based on an attribute,
		/// that attribute becomes the item value; otherwise there is no default.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver(nameof(ControlType) + ":" + nameof(Suggest) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom))]
		public BasedOnReference ItemValues { get { return GetPropertyValue<BasedOnReference>("ItemValues"); } set { this.SetPropertyValue("ItemValues", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom))]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom))]
		public BasedOnReference ItemDescriptions { get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); } set { this.SetPropertyValue("ItemDescriptions", value); } }

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output SDT, not an attribute; its
		/// default is the first leaf whose type matches the parent's data type.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom) + ":" + nameof(DataProvider))]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom))]
		[BaseDesignerNodeDefaultValueResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom) + ":" + nameof(DataProvider))]
		[Description(nameof(ItemValues))]
		public string DataProviderItemValues { get { return GetPropertyValue<string>("DataProviderItemValues"); } set { this.SetPropertyValue("DataProviderItemValues", value); } }

		/// <summary>
		/// Like DataProviderItemValues, but its default is the first VARCHAR leaf of the output
		/// SDT, whatever the parent's type.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom) + ":" + nameof(DataProvider))]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom))]
		[BaseDesignerNodeDefaultValueResolver(nameof(ControlType) + ":" + nameof(InputType) + ":" + nameof(DataSourceFrom) + ":" + nameof(DataProvider))]
		[Description(nameof(ItemDescriptions))]
		public string DataProviderItemDescriptions { get { return GetPropertyValue<string>("DataProviderItemDescriptions"); } set { this.SetPropertyValue("DataProviderItemDescriptions", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest))]
		[DefaultValue(true)]
		public bool SortDescriptions { get { return GetPropertyValue<bool>("SortDescriptions"); } set { this.SetPropertyValue("SortDescriptions", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest))]
		public FilterOperator_Enum FilterOperator { get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); } set { this.SetPropertyValue("FilterOperator", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest))]
		public bool CaseSensitive { get { return GetPropertyValue<bool>("CaseSensitive"); } set { this.SetPropertyValue("CaseSensitive", value); } }

		/// <summary>
		/// Exported as MaxItems only by the Edit path; the dynamic combo export does not include
		/// it.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest))]
		[DefaultValue(5)]
		public int SuggestMaxItems { get { return GetPropertyValue<int>("SuggestMaxItems"); } set { this.SetPropertyValue("SuggestMaxItems", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Use an special ""empty"" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		[DefaultValue(false)]
		public bool EmptyItem { get { return GetPropertyValue<bool>("EmptyItem"); } set { this.SetPropertyValue("EmptyItem", value); } }

		/// <summary>
		/// Default depends on the parent node: a FilterNode parent gets a different text key than
		/// any other parent.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper(@"Text of the ""empty item"" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(EmptyItem))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string EmptyItemText { get { return GetPropertyValue<string>("EmptyItemText"); } set { this.SetPropertyValue("EmptyItemText", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		public string ControlTitle { get { return GetPropertyValue<string>("ControlTitle"); } set { this.SetPropertyValue("ControlTitle", value); } }

		/// <summary>
		/// For a CheckBox this value must be a non-empty string to pass IsValid; for other control
		/// types any value passes.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		[BaseDesignerNodeValidResolver(nameof(ControlType))]
		public string CheckedValue { get { return GetPropertyValue<string>("CheckedValue"); } set { this.SetPropertyValue("CheckedValue", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		[BaseDesignerNodeValidResolver(nameof(ControlType))]
		public string UncheckValue { get { return GetPropertyValue<string>("UncheckValue"); } set { this.SetPropertyValue("UncheckValue", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		public RadioDirection_Enum RadioDirection { get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); } set { this.SetPropertyValue("RadioDirection", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest) + ":" + nameof(InputType))]
		public ConditionType Conditions { get { return GetPropertyValue<ConditionType>("Conditions"); } set { this.SetPropertyValue("Conditions", value); } }

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType) + ":" + nameof(Suggest) + ":" + nameof(InputType))]
		public ParseAttributesList InstantiatedAttributes { get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); } set { this.SetPropertyValue("InstantiatedAttributes", value); } }

		/// <summary>
		/// Serialized through its TypeDescriptor converter when exported, and only ComboBox and
		/// RadioButton controls show or export it.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(ControlType))]
		public CT_GXTXVAL_type Values { get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); } set { this.SetPropertyValue("Values", value); } }
		#endregion

		#region GetDefaultValue_Resolvers
		/// <summary>
		/// Returns true for every property it handles and sets value in each branch, possibly to
		/// null; any other property name throws rather than returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			VariableNode variableNode;
			switch (propertyName)
			{
				case "ItemValues":
					variableNode = this.Parent as VariableNode;
					// Example: a variable based on attribute CustomerId yields a reference to
					// CustomerId; a variable based on a data type, or a parent that is not a
					// VariableNode, yields null.
					if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
					else
						value = null;
					break;

				case "DataProviderItemValues":
					// Reads DataProvider from the supplied bag rather than from this node, so the
					// default reflects the value being edited even before it is stored.
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					variableNode = this.Parent as VariableNode;
					// GetDataType dereferences BasedOn for a variable parent, so a variable with
					// no BasedOn is skipped here; a parent that is not a VariableNode must be an
					// AttributeNode, otherwise GetDataType throws.
					if (dataProvider != null && (variableNode == null || variableNode.BasedOn != null))
						value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
					break;

				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					break;

				case "EmptyItemText":
						// Picks one of two text keys, chosen only by whether the parent is a
						// FilterNode.
						value = (this.Parent is FilterNode) ? "GX_AllItems" : "GX_EmptyItemText";
					break;

				default:
					// Properties registered with a default-value resolver but not handled above
					// end here, with the property name and node path in the message.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}
		#endregion

		#region IsVisibleProperty_Resolvers
		/// <summary>
		/// Answers from the supplied bag, not from this node, so the grid can re-evaluate while
		/// values change. Example: ControlType Edit, Suggest None, InputType Descriptions makes
		/// ItemValues, ItemDescriptions and Conditions visible but SortDescriptions and the suggest
		/// options hidden.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			ControlType_Enum controlType;
			DataSourceFrom_Enum dataSource;
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.Edit);

				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					// The suggest tuning options need both an Edit control and an active suggest
					// mode.
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
							(propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None));

				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// All data-provider properties require both a DynamicComboBox and DataProvider
					// as the source; an Edit control never shows them.
					return (controlType == ControlType_Enum.DynamicComboBox) && (dataSource == DataSourceFrom_Enum.DataProvider);

				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// For Edit, item values matter when suggest is on or when the input shows
					// descriptions; for a dynamic combo, only when items come from attributes.
					if (controlType == ControlType_Enum.Edit)
						return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None) ||
							(propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
					if (controlType == ControlType_Enum.DynamicComboBox)
						return (dataSource != DataSourceFrom_Enum.DataProvider);
					return false;

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// Edit controls need a description attribute only when InputType is
					// Descriptions; suggest alone does not make it visible.
					if (controlType == ControlType_Enum.Edit)
						return (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
					if (controlType == ControlType_Enum.DynamicComboBox)
						return (dataSource != DataSourceFrom_Enum.DataProvider);
					return false;

				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// A dynamic combo always shows conditions, whichever DataSourceFrom is
					// selected.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;
					if (controlType == ControlType_Enum.Edit)
						return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None) ||
							(propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
					return false;

				case "SortDescriptions":
					// Visible for every dynamic combo; for an Edit control only when suggest is
					// on.
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
						return true;
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
							(propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None));

				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
						propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox);

				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Needs EmptyItem turned on and a list-style control; a CheckBox or Edit never
					// shows the text even if EmptyItem is true in the bag.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						((controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.RadioButton));

				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.RadioButton));

				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Static value lists apply only to ComboBox and RadioButton; a dynamic combo
					// takes its items from attributes or a data provider instead.
					return ((controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.RadioButton));

				default:
					// Any property declared with a visibility resolver but missing here throws
					// with the property name and node path.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IsValid_Resolvers
		/// <summary>
		/// Rules mirror IsVisibleProperty: a property that is hidden for the current settings is
		/// always reported valid, and a visible one is mainly checked for presence.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			ControlType_Enum controlType;
			DataSourceFrom_Enum dataSource;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.CheckBox)
						return !string.IsNullOrEmpty(value as string);
					return true;

				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						// Example: an Edit with Suggest set and ItemValues null fails; the same
						// Edit with Suggest None and InputType Values passes with null.
						if ((propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None) ||
							(propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions))
							return (value != null);
						return true;
					}
					if ((controlType == ControlType_Enum.DynamicComboBox) && (dataSource != DataSourceFrom_Enum.DataProvider))
						return (value != null);
					return true;

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
							return (value != null);
						return true;
					}
					if ((controlType == ControlType_Enum.DynamicComboBox) && (dataSource != DataSourceFrom_Enum.DataProvider))
						return (value != null);
					return true;

				case "DataProviderItemValues":
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// Checked only when the source is DataProvider and a name is set; a null name
					// always passes, as does any value while the source is Attributes.
					if (dataSource == DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					return true;

				case "DataProviderItemDescriptions":
					dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSource == DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					return true;

				default:
					// Properties registered with a validity resolver but not handled above throw
					// with the property name.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}

		}

		/// <summary>
		/// A missing data provider counts as containing the item, so the item name is not flagged
		/// while no provider is chosen. Otherwise the provider's OutputSDT is resolved and the item
		/// is looked up by name at the SDT root.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			else
			{
				return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
			}
		}

		/// <summary>
		/// A null reference gives null, and so does a reference whose object is not a DataProvider,
		/// because of the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Scans the root items of the provider's output SDT in order and returns the name of the
		/// first leaf of the requested type. Example: leaves Id (numeric) then Name (VARCHAR) give
		/// "Name" for VARCHAR; if no leaf matches, the result is null.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}

			return null;
		}

		/// <summary>
		/// Only attribute and variable parents carry a data type; for a variable, the type comes
		/// from whatever its BasedOn reference resolves to.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node as AttributeNode != null)
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type;
			if (node as VariableNode != null)
				return (node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
		#endregion

		#region SetControlInfoProperties
		/// <summary>
		/// Writes ControlType first as a display string, then the keys for that control type.
		/// Dictionary.Add throws if a key already exists, so the caller's dictionary must not
		/// already hold any of these keys. An unknown ControlType adds only ControlType, with a
		/// null value.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string,object> properties )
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
			}
		}

		/// <summary>
		/// Maps each of the five known control types to its display string; any other value maps to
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
				default:
					return null;
			}
		}

		/// <summary>
		/// Enum settings are written as integers through GetHashCode, while DataSourceFrom is
		/// written as a name. Null references and texts are skipped, but FilterOperator,
		/// SortDescriptions, EmptyItem and EmptyItemText are always written.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string,object> properties)
		{
			properties.Add("InputType", InputType.GetHashCode());
			// Only the two known sources are written; any other value leaves the DataSourceFrom
			// key absent.
			if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider != null)
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, DataProvider.EntityKey).Name);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", FilterOperator.GetHashCode());
			
			properties.Add("ControlSortDescription", SortDescriptions);
			
			properties.Add("AddEmptyItem", EmptyItem);
			
			// Written even when EmptyItem is false, unlike the combo box and radio button paths,
			// which write it only when EmptyItem is on.
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// A static combo writes its optional title, the empty-item flag with its text when the
		/// flag is on, and its value list.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string,object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			if (Values != null)
			{
				// The list is converted to a string by the converter registered for its type, so
				// the text format is whatever that converter produces.
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// Check and uncheck values are written even when null; IsValid is what requires them to be
		/// non-empty for a CheckBox.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string,object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string,object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			if (Values != null)
			{
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(this.Values));
			}
			// Direction is written as an integer through GetHashCode, like the other enum
			// settings.
			properties.Add("ControlDirection", RadioDirection.GetHashCode());
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Suggest is exported under the key EditAutocomplete; item values and descriptions are
		/// exported only when they are based on an attribute.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string,object> properties)
		{
			properties.Add("EditAutocomplete", Suggest.GetHashCode());
			properties.Add("InputType", InputType.GetHashCode());
			if (this.ItemValues != null)
			{
				if (this.ItemValues.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
				}
			}
			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}
			// Conditions that are empty or only whitespace are left out rather than written as a
			// blank where clause.
			if ((this.Conditions != null) && (!string.IsNullOrEmpty(this.Conditions.Data.Trim())))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			// The suggest tuning values are written for every Edit, even when Suggest is None and
			// they are hidden in the designer.
			properties.Add("FilterOperator", FilterOperator.GetHashCode());

			properties.Add("MaxItems", SuggestMaxItems);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("CaseSensitive", CaseSensitive);
		}

		#endregion

		/// <summary>
		/// Resolves the object that gives this control its type from the parent node. It returns
		/// null when a variable has no BasedOn or an attribute node has no Attribute, and throws
		/// for any other kind of parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode variableNode = this.Parent as VariableNode;
				if (variableNode.BasedOn == null)
					return null;
				return KBObject.Get(this.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
			}
			if (this.Parent is AttributeNode)
			{
				AttributeNode attributeNode = this.Parent as AttributeNode;
				if (attributeNode.Attribute == null)
					return null;
				return attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
			}
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns a fixed identifier for this node's help page.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
