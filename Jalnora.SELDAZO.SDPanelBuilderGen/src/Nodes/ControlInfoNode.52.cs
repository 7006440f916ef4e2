/*
 * Defines the designer node that holds how a form control is presented for its parent attribute or
 * variable: the control kind, suggest behaviour, item sources and list values. Each property is
 * kept in the node's property bag through GetPropertyValue and SetPropertyValue. The designer asks
 * IsVisibleProperty, IsValid and GetDefaultValue about properties by name, and nearly every answer
 * depends on ControlType, then on Suggest, InputType or DataSourceFrom. Data-provider choices are
 * checked against the provider's output SDT, which is loaded from FormDesignerPart.Model.
 * SetControlInfoProperties then writes the settings that apply to the chosen control kind into a
 * flat name/value dictionary.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// The master switch for the node. IsVisibleProperty, IsValid and SetControlInfoProperties
		/// all branch on this value first.
		/// </summary>
		[Description(""), NodePropertyDefinition()]
		[Category("Control Info")]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only when ControlType is Edit. Any value other than No reveals the suggest-only
		/// properties FilterOperator, CaseSensitive, SuggestMaxItems and SortDescriptions, and it
		/// makes ItemValues required.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.Suggest_Enum.No)]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only for Edit. Setting it to Descriptions makes ItemDescriptions visible and
		/// required, and also reveals ItemValues, Conditions and InstantiatedAttributes.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows the DataProvider, Parameters and DataProviderItem* properties
		/// in their place.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Shown only for a DynamicComboBox whose DataSourceFrom is DataProvider. The output SDT of
		/// this object is what fills and checks DataProviderItemValues and
		/// DataProviderItemDescriptions.
		/// </summary>
		[KBObjectReferenceSettings(typeof(DataProvider)), NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// The default is resolved on parent change: an attribute-based parent variable supplies
		/// that attribute. A null value is rejected only in the cases where IsVisibleProperty shows
		/// the property.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT. The default is the first
		/// leaf item whose type equals the parent's data type, and a value is valid only if that
		/// name exists at the SDT root.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Same as DataProviderItemValues, except that the default is the first leaf SDT item of
		/// type VARCHAR, whatever the parent's type.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on the parent node, and the property is shown only while EmptyItem
		/// is true for a combo, dynamic combo or radio control.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Returns true for every property it handles and writes the computed default, possibly
		/// null, into value. Any property name without a case throws, so a property that gains a
		/// BaseDesignerNodeDefaultValueResolver also needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)

			{
				case nameof(ItemValues):
					// Only a variable based on an attribute yields a default, namely a reference
					// to that attribute's key. Parents that are attributes, or variables based on
					// anything else, get null.
					VariableNode variableNode = Parent as VariableNode;
					if ((variableNode != null) && (variableNode.BasedOn != null) && (variableNode.BasedOn.BasedOn == BasedOnType.Attribute))
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
					else
						value = null;
					return true;

				case nameof(DataProviderItemValues):
					// The provider is read from the bag being resolved, not from this node's
					// DataProvider property, so the default follows the value currently held in
					// that bag.
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						// GetDataType throws for any parent that is neither an AttributeNode nor a
						// VariableNode. It is reached only when a provider is set.
						eDBType dataType = GetDataType((BaseDesignerNode)Parent);
						value = GetFirstSDTItemByType(dataProvider, dataType);
					}
					return true;

				case nameof(EmptyItemText):
					// A filter parent gets the literal "GX_AllItems". Every other parent,
					// including a null one, gets "GX_EmptyItemText".
					if ((Parent != null) && (Parent is FilterNode))
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					return true;

				case nameof(DataProviderItemDescriptions):
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					return true;

				default:
					// The message carries both the property name and this node's path, which makes
					// a missing resolver case easy to locate.
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Evaluated from the supplied property bag rather than the node's own properties. Each
		/// property that carries a BaseDesignerNodeVisibleResolver needs a case, because unknown
		/// names throw.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Suggest):
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);

				case nameof(ItemValues):
					// Example: an Edit with Suggest No and an InputType other than Descriptions
					// hides it, while a DynamicComboBox with DataSourceFrom Attributes shows it. A
					// CheckBox always hides it.
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
						return ((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No) ||
							(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
					else if (controlType == ControlType_Enum.DynamicComboBox)
						return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
					else
						return false;

				case nameof(DataSourceFrom):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox);

				case nameof(DataProviderItemValues):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The mirror of the ItemValues rule. For a dynamic combo, exactly one of
					// ItemValues and DataProviderItemValues is visible, depending on
					// DataSourceFrom.
					return ((controlType == ControlType_Enum.DynamicComboBox) &&
						(propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider));

				case nameof(ItemDescriptions):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
						return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					else if (controlType == ControlType_Enum.DynamicComboBox)
						return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider);
					else
						return false;

				case nameof(DataProviderItemDescriptions):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.DynamicComboBox) &&
						(propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider));

				case nameof(SortDescriptions):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// A dynamic combo always shows it. An Edit shows it only when suggest is on.
					return ((controlType == ControlType_Enum.DynamicComboBox) ||
						((controlType == ControlType_Enum.Edit) &&
						(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)));

				case nameof(FilterOperator):
				case nameof(CaseSensitive):
				case nameof(SuggestMaxItems):
					// These three suggest-tuning properties share a single rule: an Edit control
					// with Suggest set to anything but No.
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
						(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No));

				case nameof(InputType):
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);

				case nameof(DataProvider):
				case nameof(Parameters):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.DynamicComboBox) &&
						(propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider));

				case nameof(ControlTitle):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.CheckBox) || (controlType == ControlType_Enum.RadioButton));

				case nameof(CheckedValue):
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);

				case nameof(UncheckValue):
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);

				case nameof(Conditions):
				case nameof(InstantiatedAttributes):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// A dynamic combo always shows conditions and instantiated attributes. An Edit
					// shows them when it uses suggest or description input, which is the same
					// condition that reveals ItemValues for an Edit.
					return ((controlType == ControlType_Enum.DynamicComboBox) ||
						((controlType == ControlType_Enum.Edit) &&
						((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No) ||
						(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions))));

				case nameof(Values):
					// The static value list applies only to radio buttons and plain combo boxes.
					// Dynamic combos take their items from attributes or a data provider instead.
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox));

				case nameof(RadioDirection):
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);

				case nameof(EmptyItem):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.RadioButton));

				case nameof(EmptyItemText):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Both conditions must hold. EmptyItem on a control kind outside these three
					// still hides the text.
					return ((propertyBag.GetPropertyValue<bool>("EmptyItem") == true) &&
						((controlType == ControlType_Enum.ComboBox) || (controlType == ControlType_Enum.DynamicComboBox) || (controlType == ControlType_Enum.RadioButton)));

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns false only when a required value is missing or does not match the data provider.
		/// When a property does not apply to the current settings, the method returns true, so
		/// hidden properties never block validation.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case nameof(ItemValues):
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Example: an Edit with Suggest No and an InputType other than Descriptions
					// falls through to true even with a null value. With Suggest on, a null value
					// returns false.
					if (controlType == ControlType_Enum.Edit)
					{
						if ((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No) ||
							(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions))
							return (value != null);
					}
					else if (controlType == ControlType_Enum.DynamicComboBox)
					{
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
							return (value != null);
					}
					return true;

				case nameof(ItemDescriptions):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return (value != null);
					}
					else if (controlType == ControlType_Enum.DynamicComboBox)
					{
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
							return (value != null);
					}
					return true;

				case nameof(DataProviderItemValues):
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A non-provider source, or no value chosen yet, passes. The SDT lookup runs
					// only for a real value under the DataProvider source.
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case nameof(DataProviderItemDescriptions):
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

				case nameof(CheckedValue):
				case nameof(UncheckValue):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Only a CheckBox needs a non-empty string. A value that is not a string
					// counts as empty through the as cast.
					return ((controlType != ControlType_Enum.CheckBox || !string.IsNullOrEmpty(value as string)));

				default:
					// Unlike the other resolvers, this message carries only the property name.
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// A missing or unresolvable provider counts as valid, so an unset DataProvider does not
		/// also flag its item fields.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if(dataProvider == null)
			{
				return true;
			}
			// The match is made by the value's string form against the items directly under the
			// root of the provider's output SDT.
			return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
		}

		/// <summary>
		/// A null reference, or one that resolves to something other than a DataProvider, yields
		/// null. Callers treat null as no provider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return (objectReference.GetKBObject(FormDesignerPart.Model)) as DataProvider;
		}

		/// <summary>
		/// Walks the root items of the output SDT in order, skips group items and items of another
		/// type, and returns the first matching name, or null if none matches. Example: with root
		/// items Group, Id (INT) and Title (VARCHAR), a VARCHAR search returns "Title".
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (!item.IsLeafItem)
					continue;

				if (item.Type != type)
					continue;

				return item.Name;
			}

			return null;
		}

		/// <summary>
		/// An attribute parent gives the attribute's own type, and a variable parent gives the type
		/// of the object it is based on. Any other node kind throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				return ((VariableNode)node).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			}

			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Writes the display name of ControlType, then the keys for that kind only. Because
		/// Dictionary.Add throws on a duplicate key, the caller's dictionary must not already hold
		/// any of these keys. A control kind with no case below gets only the ControlType entry.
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
		/// Maps the enum to the display string that is stored under "ControlType". An unmapped
		/// value returns null, and that null is still added.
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
		/// Writes both the attribute-based and the provider-based keys whenever they are set,
		/// whatever DataSourceFrom says. EmptyItemText is written even when EmptyItem is false,
		/// unlike in the combo and radio writers.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);

			// A DataSourceFrom value other than these two writes no "DataSourceFrom" key.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// Item values and descriptions are written as attribute names looked up by key.
			// Descriptions are written only when based on an attribute.
			if (ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Writes the title, the empty-item flag, the empty-item text only when the flag is set,
		/// and the static values serialized to a string.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("AddEmptyItem", EmptyItem);

			if(EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}
		/// <summary>
		/// The checked and unchecked values are written even when null. IsValid is what requires
		/// them to be non-empty for a CheckBox.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			// The direction enum is written as its integer value.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Suggest is written under "EditAutocomplete" as an integer. The suggest-tuning values are
		/// always written, even when suggest is off.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// Condition text that is empty or only whitespace is dropped here, whereas the dynamic
			// combo writer adds Conditions.Data whenever Conditions exists.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		/// <summary>
		/// Supplies the typed object behind the parent: the variable's BasedOn object, or the
		/// parent attribute itself. It returns null when that reference is missing and throws for
		/// any other parent kind.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				if (((VariableNode)Parent).BasedOn != null)
					return KBObject.Get(FormDesignerPart.Model, ((VariableNode)Parent).BasedOn.ObjKey) as ITypedObject;
				else
					return null;
			}
			else if (Parent is AttributeNode)
			{
				if (((AttributeNode)Parent).Attribute != null)
					return ((AttributeNode)Parent).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				else
					return null;
			}
			else
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
