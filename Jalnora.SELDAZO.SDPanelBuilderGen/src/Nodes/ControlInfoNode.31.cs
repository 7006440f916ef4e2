/*
 * Describes how a field of a panel is shown as an input control and turns that description into a
 * flat dictionary of named output settings. Each typed property reads and writes its value in the
 * node's property bag. GetDefaultValue, IsVisibleProperty and IsValid answer per-property
 * questions by name, and they read sibling values from the bag they are given. ControlType is the
 * main switch: it decides which properties are shown, which are required and which
 * SetXxxControlInfo helper writes the output. The parent node (variable, attribute or filter)
 * shapes the defaults and the typed object, and every lookup of a knowledge-base object is
 * resolved against FormDesignerPart.Model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo",
		false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
		InternalNameVisible =
		false,
		ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty,
		INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties

		/// <summary>
		/// Every rule in this class starts from this value: IsVisibleProperty, IsValid and
		/// SetControlInfoProperties all branch on it before looking at anything else.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"), Description("")]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than None makes ItemValues required and
		/// shows ItemValues, SortDescriptions, FilterOperator, CaseSensitive and SuggestMaxItems.
		/// It is written to the output as the integer "EditAutocomplete".
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"), DefaultValue(ATT.Suggest_Enum.None),
		BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// For Edit controls, Descriptions makes both ItemValues and ItemDescriptions visible and
		/// required. The Edit and dynamic combo helpers write its integer value as "InputType".
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for dynamic combo boxes, where it picks one of two groups. Attribute shows
		/// ItemValues and ItemDescriptions, and DataProvider shows DataProvider, Parameters and the
		/// two DataProviderItem fields.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(ATT.DataSourceFrom_Enum.Attribute),
		BaseDesignerNodeVisibleResolver("ControlType"), Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The OutputSDT structure of the referenced object supplies both the defaults and the
		/// validity checks of DataProviderItemValues and DataProviderItemDescriptions.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		KBObjectReferenceSettings(typeof(DataProvider)),
		BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue. When the parent variable is based on a BC
		/// object, the default is a reference to that object.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
		NodePropertyDefinition, Category("Control Info"), BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
		BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// The helpers write it as "ControlItemDescription" only when its BasedOn kind is BC; any
		/// other kind is left out of the output.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
		NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
		BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output structure, not a reference.
		/// The default is the first leaf whose type matches the parent's data type.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
		NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first VARCHAR leaf of the data provider's output structure, whatever
		/// the parent's type.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
		NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
		BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"), Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DefaultValue(true),
		DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
		DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
		DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Only the Edit helper writes this value, under the key "MaxItems"; the dynamic combo
		/// output leaves it out.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest"), DefaultValue(5),
		DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType"), DefaultValue(false),
		DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on the parent: a FilterNode parent gets "GX_AllItems" and any other
		/// parent gets "GX_EmptyItemText".
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		BaseDesignerNodeVisibleResolver("ControlType:EmptyItem"),
		DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For check boxes both this value and UncheckValue must be non-empty strings; for other
		/// control types IsValid accepts anything.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType"),
		BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType"),
		BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType"),
		DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// The dynamic combo helper writes it whenever it is set. The Edit helper also skips it
		/// when its text is blank after trimming.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Written as "ControlValues" in the text form produced by the type's TypeDescriptor
		/// converter, for combo boxes and radio buttons.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"),
		BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		#endregion

		#region Interfaces implementation

		/// <summary>
		/// Returns true for every name it handles, even when the computed value is null, and throws
		/// for any other name. DataProvider is read from the supplied bag, not from this node's
		/// DataProvider property.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ItemValues")
			{
				// The "as" cast yields null for attribute or filter parents, so those parents get
				// no ItemValues default.
				var variable = Parent as VariableNode;
				if (variable != null && variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.BC)
				{
					// Builds a new reference from the key of the object the variable is based on.
					value = new BasedOnReference(variable.BasedOn.ObjKey);
					return true;
				}

				value = null;
			}
			else if (propertyName == "EmptyItemText")
			{
				if (Parent is FilterNode)
					value = "GX_AllItems";
				else
					value = "GX_EmptyItemText";
			}
			else if (propertyName == "DataProviderItemValues")
			{
				var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				// A variable parent without BasedOn is skipped because GetDataType would
				// dereference its null BasedOn. For example, a parent attribute of type VARCHAR
				// picks the first VARCHAR leaf of the output structure.
				if (dataProvider != null && !(Parent is VariableNode && (Parent as VariableNode).BasedOn == null))
				{
					// GetDataType throws for a parent that is neither an attribute nor a variable,
					// so this branch needs one of those two parents.
					var type = GetDataType(Parent as BaseDesignerNode);
					value = GetFirstSDTItemByType(dataProvider, type);
				} else
					value = null;
			}
			else if (propertyName == "DataProviderItemDescriptions")
			{
				var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				if (dataProvider != null)
					value = GetFirstSDTItemByType(dataProvider, Genexus.Common.eDBType.VARCHAR);
				else
					value = null;
			}
			else
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

			return true;
		}

		/// <summary>
		/// ControlType and DataSourceFrom are read once up front; the other values are read only in
		/// the cases that need them. For example, an Edit with Suggest None and InputType
		/// Descriptions shows ItemValues, ItemDescriptions, Conditions and InstantiatedAttributes,
		/// and hides CaseSensitive, FilterOperator and SuggestMaxItems.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			var ctrlTypeProperty = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
			var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

			switch (propertyName)
			{
				case "ItemValues":
					if (ctrlTypeProperty == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					// Plain combo boxes, check boxes and radio buttons never show ItemValues; a
					// dynamic combo shows it only when its items do not come from a data provider.
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
				case "DataProvider":
				case "Parameters":
					// For a dynamic combo this condition is the exact opposite of the ItemValues
					// one, so only one of the two item-source groups is visible at a time.
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
				case "ItemDescriptions":
					if (ctrlTypeProperty == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
				case "SortDescriptions":
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox ||
						(ctrlTypeProperty == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
				case "DataSourceFrom":
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox;
				case "InputType":
				case "Suggest":
					return ctrlTypeProperty == ControlType_Enum.Edit;
				case "ControlTitle":
					return ctrlTypeProperty == ControlType_Enum.CheckBox || ctrlTypeProperty == ControlType_Enum.RadioButton;
				case "Conditions":
				case "InstantiatedAttributes":
					// A dynamic combo always shows these, whatever its data source. An Edit shows
					// them under the same condition that shows ItemValues.
					if (ctrlTypeProperty == ControlType_Enum.DynamicComboBox)
						return true;
					return ctrlTypeProperty == ControlType_Enum.Edit &&
						(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
						propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
				case "EmptyItem":
					return ctrlTypeProperty == ControlType_Enum.DynamicComboBox || ctrlTypeProperty == ControlType_Enum.ComboBox ||
						ctrlTypeProperty == ControlType_Enum.RadioButton;
				case "EmptyItemText":
					// Needs both the EmptyItem flag and a control type that can have an empty
					// item.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						(ctrlTypeProperty == ControlType_Enum.DynamicComboBox || ctrlTypeProperty == ControlType_Enum.ComboBox ||
						ctrlTypeProperty == ControlType_Enum.RadioButton);
				case "CheckedValue":
				case "UncheckValue":
					return ctrlTypeProperty == ControlType_Enum.CheckBox;
				case "RadioDirection":
					return ctrlTypeProperty == ControlType_Enum.RadioButton;
				case "Values":
					return ctrlTypeProperty == ControlType_Enum.ComboBox || ctrlTypeProperty == ControlType_Enum.RadioButton;
				case "CaseSensitive":
				case "FilterOperator":
				case "SuggestMaxItems":
					return ctrlTypeProperty == ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				default:
					// Any name without a case throws, so a new property routed here needs a case
					// of its own.
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Returns false to mark a value invalid. For ItemValues, ItemDescriptions, CheckedValue
		/// and UncheckValue, a value is required under exactly the conditions that make it visible,
		/// so these never fail while hidden. Unknown names throw.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					var ctrlTypeUncheckValue = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (ctrlTypeUncheckValue == ControlType_Enum.CheckBox)
						return !String.IsNullOrEmpty(value as string);
					return true;
				case "ItemValues":
					var ctrlTypeItemValues = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					var dataSourceFromItemValues = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (ctrlTypeItemValues == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (ctrlTypeItemValues == ControlType_Enum.DynamicComboBox && dataSourceFromItemValues != ATT.DataSourceFrom_Enum.DataProvider)
						return value != null;
					return true;
				case "ItemDescriptions":
					var ctrlTypeItemDescriptions = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					var dataSourceFromItemDescriptions = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (ctrlTypeItemDescriptions == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (ctrlTypeItemDescriptions == ControlType_Enum.DynamicComboBox && dataSourceFromItemDescriptions != ATT.DataSourceFrom_Enum.DataProvider)
						return value != null;
					return true;
				case "DataProviderItemValues":
					var dataSourceFromDPItemValues = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A null name passes. A non-null name must match an item at the root of the
					// data provider's output structure.
					if (dataSourceFromDPItemValues == ATT.DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					return true;
				case "DataProviderItemDescriptions":
					var dataSourceFromDPItemDescriptions = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFromDPItemDescriptions == ATT.DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					return true;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// A variable without BasedOn, or an attribute node with no attribute, yields null. Any
		/// other kind of parent throws.
		/// </summary>
		public Genexus.Common.ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				var variable = Parent as VariableNode;
				if (variable.BasedOn == null)
					return null;

				return KBObject.Get(FormDesignerPart.Model, variable.BasedOn.ObjKey) as Genexus.Common.ITypedObject;
			}

			if (Parent is AttributeNode)
			{
				var attribute = Parent as AttributeNode;
				if (attribute.Attribute == null)
					return null;

				return attribute.Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.ITypedObject;
			}

			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns a fixed help page number.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// With no data provider the check passes, so a missing provider never marks the item
		/// fields invalid. Otherwise the value's string form is looked up by name on the root level
		/// of the OutputSDT structure.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root as SDTLevel).GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// A null reference, or one that resolves to an object of another type, both give null.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the root items in order, skips non-leaf items and returns the name of the first
		/// leaf of the wanted type, or null if none match. For example, with root items Id
		/// (numeric), Group (non-leaf) and Name (VARCHAR), a VARCHAR request returns "Name".
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Genexus.Common.eDBType type)
		{
			foreach (var item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (!item.IsLeafItem) continue;
				if (item.Type == type)
					return item.Name;
			}

			return null;
		}

		/// <summary>
		/// Attribute nodes give their attribute's type, and variable nodes give the type of the
		/// object they are based on. Callers must guard against a variable with no BasedOn, which
		/// would throw a null-reference error here.
		/// </summary>
		private Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
				return (((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model)) as Genexus.Common.Objects.Attribute).Type;

			if (node is VariableNode)
				return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so the dictionary passed in must not already
		/// hold any key written here. Each helper adds a key at most once. The ControlType text is
		/// always written first; for a type with no helper, it is the only entry added.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, Object> properties)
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
		/// Maps the enum to its display text; an enum value without a case gives null.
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
		/// Writes "DataSourceFrom" only for the two known sources. It writes ItemValues regardless
		/// of its BasedOn kind, unlike the Edit helper. The closing four entries, including
		/// EmptyItemText, are written even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attribute)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (DataProvider != null)
			{
				// The referenced object is loaded by its entity key so that only its name goes
				// into the output.
				properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
			}

			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			if (ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.BC)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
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

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// EmptyItemText is added only when EmptyItem is true, while AddEmptyItem is always
		/// written.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			if (Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Both check values are added even when null; IsValid is where non-empty values are
		/// required.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if(ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		/// <summary>
		/// The direction is written as the integer value of the enum. The empty-item entries follow
		/// the same rule as for combo boxes.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			if (Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// Suggest is written under the key "EditAutocomplete". ItemValues and ItemDescriptions are
		/// written only when they are based on a BC object.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.BC)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.BC)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			// Trimming first keeps a condition made only of spaces out of the output.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}

		#endregion
	}
}
