/*
 * Describes the control settings of a field on a form: whether the field is an edit, check box,
 * combo box, dynamic combo box or radio button, and which options that control uses. The settings
 * are stored through the base node's property store. The designer decides which settings to show
 * with IsVisibleProperty, checks entered values with IsValid and fills in missing ones with
 * GetDefaultValue. Each of these reads the current values from the property bag it is given, and
 * most branches depend on ControlType. Several of them inspect the parent node, which must be a
 * VariableNode or an AttributeNode. SetControlInfoProperties later turns the stored values into a
 * flat dictionary of output keys, with each control type writing its own set of keys.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.ObjectDesigner.Domain;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// The main switch for the node. It picks the branch SetControlInfoProperties takes, and
		/// nearly every case in IsVisibleProperty and IsValid reads it first.
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition]
		public ControlType_Enum ControlType
		{
			get
			{
				return GetPropertyValue<ControlType_Enum>("ControlType");
			}
			set
			{
				SetPropertyValue("ControlType", value);
			}
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(Suggest_Enum.Disabled)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Suggest_Enum Suggest
		{
			get
			{
				return GetPropertyValue<Suggest_Enum>("Suggest");
			}
			set
			{
				SetPropertyValue("Suggest", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public InputType_Enum InputType
		{
			get
			{
				return GetPropertyValue<InputType_Enum>("InputType");
			}
			set
			{
				SetPropertyValue("InputType", value);
			}
		}

		/// <summary>
		/// Chooses where a dynamic combo box gets its items. StructureStructure is written out as
		/// "Attributes" and DataProvider as "DataProvider". When it is DataProvider, the
		/// DataProvider, Parameters and DataProviderItem* settings are shown, and ItemValues and
		/// ItemDescriptions are hidden and no longer required.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(DataSourceFrom_Enum.StructureStructure)]
		[Category("Control Info")]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get
			{
				return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
			}
			set
			{
				SetPropertyValue("DataSourceFrom", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get
			{
				return GetPropertyValue<ObjectParametersType>("Parameters");
			}
			set
			{
				SetPropertyValue("Parameters", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("ItemValues");
			}
			set
			{
				SetPropertyValue("ItemValues", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("ItemDescriptions");
			}
			set
			{
				SetPropertyValue("ItemDescriptions", value);
			}
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT, not an attribute reference.
		/// Its default is the first leaf item whose type matches the parent field's data type, and
		/// it is valid only if that name exists at the root of the SDT.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get
			{
				return GetPropertyValue<string>("DataProviderItemValues");
			}
			set
			{
				SetPropertyValue("DataProviderItemValues", value);
			}
		}

		/// <summary>
		/// Default is the first CHARACTER leaf item of the data provider's output SDT. Validation
		/// uses the same root-name lookup as DataProviderItemValues.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get
			{
				return GetPropertyValue<string>("DataProviderItemDescriptions");
			}
			set
			{
				SetPropertyValue("DataProviderItemDescriptions", value);
			}
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get
			{
				return GetPropertyValue<bool>("SortDescriptions");
			}
			set
			{
				SetPropertyValue("SortDescriptions", value);
			}
		}

		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public FilterOperator_Enum FilterOperator
		{
			get
			{
				return GetPropertyValue<FilterOperator_Enum>("FilterOperator");
			}
			set
			{
				SetPropertyValue("FilterOperator", value);
			}
		}

		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		public bool CaseSensitive
		{
			get
			{
				return GetPropertyValue<bool>("CaseSensitive");
			}
			set
			{
				SetPropertyValue("CaseSensitive", value);
			}
		}

		/// <summary>
		/// Written out as "MaxItems", and only for Edit controls. It is shown only when Suggest is
		/// not Disabled.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get
			{
				return GetPropertyValue<int>("SuggestMaxItems");
			}
			set
			{
				SetPropertyValue("SuggestMaxItems", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get
			{
				return GetPropertyValue<bool>("EmptyItem");
			}
			set
			{
				SetPropertyValue("EmptyItem", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public string EmptyItemText
		{
			get
			{
				return GetPropertyValue<string>("EmptyItemText");
			}
			set
			{
				SetPropertyValue("EmptyItemText", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get
			{
				return GetPropertyValue<string>("ControlTitle");
			}
			set
			{
				SetPropertyValue("ControlTitle", value);
			}
		}

		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string CheckedValue
		{
			get
			{
				return GetPropertyValue<string>("CheckedValue");
			}
			set
			{
				SetPropertyValue("CheckedValue", value);
			}
		}

		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		public string UncheckValue
		{
			get
			{
				return GetPropertyValue<string>("UncheckValue");
			}
			set
			{
				SetPropertyValue("UncheckValue", value);
			}
		}

		/// <summary>
		/// Written out as its integer value under "ControlDirection", and only for radio buttons.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public RadioDirection_Enum RadioDirection
		{
			get
			{
				return GetPropertyValue<RadioDirection_Enum>("RadioDirection");
			}
			set
			{
				SetPropertyValue("RadioDirection", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get
			{
				return GetPropertyValue<ConditionType>("Conditions");
			}
			set
			{
				SetPropertyValue("Conditions", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get
			{
				return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
			}
			set
			{
				SetPropertyValue("InstantiatedAttributes", value);
			}
		}

		/// <summary>
		/// Serialized through its TypeDescriptor converter into a single string under
		/// "ControlValues". This happens only for combo boxes and radio buttons, the same two types
		/// for which IsVisibleProperty shows it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get
			{
				return GetPropertyValue<CT_GXTXVAL_type>("Values");
			}
			set
			{
				SetPropertyValue("Values", value);
			}
		}

		/// <summary>
		/// Computes defaults for the four properties that declare a default resolver. Each handled
		/// case returns true and sets value, and value may be null when nothing fits. Any other
		/// name throws, so a new property given a default resolver needs a case here. The data
		/// provider is read from the passed property bag, not from this node, so the default
		/// follows a provider that has been picked but not yet stored.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.DataProvider dataProvider = null;
			switch (propertyName)
			{
			case "ItemValues":
			{
				VariableNode variableNode = base.Parent as VariableNode;
				// ItemValues copies the parent variable's BasedOn key only when that variable is
				// based on an attribute. A variable based on a domain or other type, no BasedOn at
				// all, or a parent that is not a VariableNode all give null.
				value = ((variableNode != null && variableNode.BasedOn != null && (variableNode.BasedOn as BasedOnReference).BasedOn == BasedOnType.Attribute) ? new BasedOnReference((variableNode.BasedOn as BasedOnReference).ObjKey as EntityKey) : null);
				return true;
			}
			case "DataProviderItemValues":
				dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				// The type to match comes from the parent field. For example, if the parent
				// attribute is numeric and the output SDT has a character item followed by a
				// numeric item, the numeric item's name is chosen. If the parent is neither a
				// VariableNode nor an AttributeNode, GetDataType throws here.
				value = ((dataProvider != null) ? GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)base.Parent)) : null);
				return true;
			case "DataProviderItemDescriptions":
				dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = ((dataProvider != null) ? GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER) : null);
				return true;
			case "EmptyItemText":
				// A parent FilterNode gets a different empty-item resource key from every other
				// parent. The returned text is that key string itself.
				value = ((base.Parent is FilterNode) ? "GX_AllItems" : "GX_EmptyItemText");
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
		}

		/// <summary>
		/// Decides whether the designer shows a property, based only on the values in the passed
		/// bag. A name without a case throws, so every property that declares a visibility resolver
		/// must be listed here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "InputType":
			case "Suggest":
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
			case "DataSourceFrom":
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
			case "DataProvider":
			case "Parameters":
			case "DataProviderItemValues":
			case "DataProviderItemDescriptions":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == DataSourceFrom_Enum.DataProvider;
			}
			// For an Edit control, a non-disabled Suggest shows ItemValues but not
			// ItemDescriptions. Both are shown when InputType is Server. For example, with Edit,
			// Suggest enabled and a non-Server InputType, ItemValues is visible and
			// ItemDescriptions is hidden. A dynamic combo box shows both unless its items come
			// from a data provider.
			case "ItemValues":
			case "ItemDescriptions":
			{
				DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				if (controlType == ControlType_Enum.Edit)
				{
					if (propertyName == "ItemValues" && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Server;
				}
				if (controlType == ControlType_Enum.DynamicComboBox)
				{
					return dataSourceFrom != DataSourceFrom_Enum.DataProvider;
				}
				return false;
			}
			// A dynamic combo box always shows these settings. An Edit control shows them only
			// when it uses suggest or Server input, and every other control type hides them.
			case "Conditions":
			case "InstantiatedAttributes":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				if (controlType == ControlType_Enum.DynamicComboBox)
				{
					return true;
				}
				if (controlType != ControlType_Enum.Edit)
				{
					return false;
				}
				return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Server;
			}
			case "SortDescriptions":
				if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
				{
					return true;
				}
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled;
			case "FilterOperator":
			case "CaseSensitive":
			case "SuggestMaxItems":
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled;
			case "EmptyItem":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
			}
			// Visible only while EmptyItem is true and the control type is one that can have an
			// empty item. This is the same type test as in the EmptyItem case.
			case "EmptyItemText":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
				{
					return false;
				}
				return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
			}
			case "ControlTitle":
				if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
				{
					return true;
				}
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
			case "CheckedValue":
			case "UncheckValue":
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
			case "RadioDirection":
				return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
			case "Values":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
			}
			default:
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
			}
		}

		/// <summary>
		/// Returns false to reject a value. Properties with no case throw, so a new property given
		/// a validation resolver must be added here. Most cases return true whenever their rule
		/// does not apply, so hidden settings never block validation.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
			case "CheckedValue":
			case "UncheckValue":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				if (controlType != ControlType_Enum.CheckBox)
				{
					return true;
				}
				// For a check box, both values must be non-empty strings. A null, an empty string
				// or a non-string value fails, while other control types accept anything.
				return !string.IsNullOrEmpty(value as string);
			}
			case "ItemValues":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				// ItemValues is required (non-null) when an Edit uses suggest or Server input. It
				// is also required when a dynamic combo box takes its items from attributes rather
				// than a data provider. These are the same conditions under which
				// IsVisibleProperty shows it.
				if (controlType == ControlType_Enum.Edit)
				{
					if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Disabled || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Server)
					{
						return value != null;
					}
					return true;
				}
				if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
				{
					return value != null;
				}
				return true;
			}
			case "ItemDescriptions":
			{
				ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				// ItemDescriptions follows ItemValues except that Suggest is not considered. An
				// Edit requires it only when InputType is Server.
				if (controlType == ControlType_Enum.Edit)
				{
					if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Server)
					{
						return value != null;
					}
					return true;
				}
				if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
				{
					return value != null;
				}
				return true;
			}
			case "DataProviderItemValues":
			{
				DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				// A null value, or a data source other than DataProvider, passes. Only a chosen
				// item name is checked against the provider's output SDT.
				if (dataSourceFrom != DataSourceFrom_Enum.DataProvider || value == null)
				{
					return true;
				}
				return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
			}
			case "DataProviderItemDescriptions":
			{
				DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				if (dataSourceFrom != DataSourceFrom_Enum.DataProvider || value == null)
				{
					return true;
				}
				return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
			}
			default:
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Looks for an item whose name is value.ToString() at the root of the data provider's
		/// output SDT. If no data provider is resolved, the value is accepted.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Resolves the reference against the model of the form's designer part. A null reference,
		/// or a reference to an object that is not a DataProvider, yields null. Callers treat null
		/// as "no provider": GetDefaultValue then returns a null default and
		/// SDTDataProviderContainsItem accepts the value.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}

		/// <summary>
		/// Walks the items of the output SDT's root in the order GetItems returns them and returns
		/// the name of the first leaf item of the requested type. It returns null when none
		/// matches, and group items are skipped.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the data type of the field that owns this control info. For an attribute it is the
		/// attribute's own type, and for a variable it is the type of the object its BasedOn points
		/// to. Any other node kind throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			if (node is VariableNode)
			{
				return ((node as VariableNode).BasedOn as BasedOnReference).GetTypedObject(((KBObjectPart)FormDesignerPart).Model).Type;
			}
			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Fills the caller's dictionary with output keys. Because Dictionary.Add throws on an
		/// existing key, the dictionary must not already hold "ControlType" or any key the chosen
		/// branch writes. For a control type outside the five listed, only "ControlType" is added
		/// and its value is null.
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
			}
		}

		/// <summary>
		/// Maps each control type to its output text. For example, DynamicComboBox becomes "Dynamic
		/// Combo Box", and any other value becomes null.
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
		/// Writes the dynamic combo box settings. Optional references are resolved to object names
		/// through the model and skipped when null. ItemValues is written whatever its BasedOn
		/// kind, while ItemDescriptions is written only when it refers to an attribute.
		/// EmptyItemText is always written here, even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);
			// A DataSourceFrom value other than these two adds no "DataSourceFrom" key.
			if (DataSourceFrom == DataSourceFrom_Enum.StructureStructure)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, DataProvider.EntityKey).Name);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			if (ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, (EntityKey)ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, (EntityKey)ItemDescriptions.ObjKey).Name);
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
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// The plain combo box writes its title, the empty-item flag and the fixed item list.
		/// EmptyItemText is written only when EmptyItem is true.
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
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Both check values are always written, even when null. IsValid is what rejects empty
		/// values for a check box.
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

		/// <summary>
		/// Radio buttons write the same item list and empty-item keys as a combo box, plus their
		/// direction.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Writes the Edit settings. Suggest goes out as its integer value under
		/// "EditAutocomplete". Item references are written only when they point at attributes.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, (EntityKey)ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(((KBObjectPart)FormDesignerPart).Model, (EntityKey)ItemDescriptions.ObjKey).Name);
			}
			// Unlike the dynamic combo box, an Edit skips conditions made only of whitespace.
			if (Conditions != null && !string.IsNullOrWhiteSpace(Conditions.Data))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		/// <summary>
		/// Returns the typed object behind the owning field: the object a variable is based on, or
		/// the attribute itself. It is null when the variable has no BasedOn or the attribute
		/// reference is null. A parent that is neither node kind throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (base.Parent is VariableNode)
			{
				VariableNode variableNode = base.Parent as VariableNode;
				if (variableNode.BasedOn != null)
				{
					return KBObject.Get(((KBObjectPart)FormDesignerPart).Model, (EntityKey)(variableNode.BasedOn as BasedOnReference).ObjKey) as ITypedObject;
				}
				return null;
			}
			if (base.Parent is AttributeNode)
			{
				AttributeNode attributeNode = base.Parent as AttributeNode;
				if (attributeNode.Attribute != null)
				{
					return attributeNode.Attribute.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as ITypedObject;
				}
				return null;
			}
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
