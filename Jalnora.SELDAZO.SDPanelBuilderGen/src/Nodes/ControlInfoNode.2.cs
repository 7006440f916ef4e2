/*
 * Holds the control settings for a field on a panel designer node: which kind of control it uses
 * (edit, check box, combo box, dynamic combo box or radio button) and the options that go with
 * that kind. Each property keeps its value in the node's property bag under its own name. The
 * resolver attributes list the properties each rule depends on. The rules themselves come from
 * IsVisibleProperty, IsValid and GetDefaultValue, which switch on the property name and throw for
 * any name they do not handle. The data-provider rules read the chosen data provider's output SDT
 * through the form designer part's model. The parent attribute or variable node supplies the data
 * type and typed object. SetControlInfoProperties writes the settings into an output dictionary,
 * choosing one writer per control type.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Packages.Patterns;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Clients;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Importers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "ControlInfo", InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{	

		/// <summary>
		/// The property that drives almost every visibility and validity rule below; each resolver
		/// reads it from the property bag before anything else.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than None turns on the suggest options:
		/// FilterOperator, CaseSensitive, SuggestMaxItems and SortDescriptions.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		public Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public InputType_Enum InputType
		{
			get { return GetPropertyValue<InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows the data-provider group in their place.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Restricted to DataProvider objects. Its OutputSDT supplies the field names that
		/// DataProviderItemValues and DataProviderItemDescriptions are defaulted from and checked
		/// against.
		/// </summary>
		[Category("Control Info")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Has an OnParentChange default resolver, which GetDefaultValue fills from the parent
		/// variable's based-on attribute.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds a field name inside the data provider's output SDT, not an attribute reference.
		/// Its default and validity both depend on the chosen DataProvider.
		/// </summary>
		[Description("ItemValues")]
		[Category("Control Info")]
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

		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written to the output as MaxItems, and only for Edit controls.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Defaulted by parent kind: a filter parent gets a different text key from every other
		/// parent.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// IsValid requires a non-empty string here only when the control is a check box; any other
		/// control type accepts any value.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Every handled name returns true, even when value ends up null. Any other name throws an
		/// SDPanelDesignerException built from the property name and this node's Path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "ItemValues": 
				{
					// Copies the ObjKey of the parent variable's based-on attribute, so the items
					// use the same attribute as the variable. A variable based on anything else,
					// or a non-variable parent, gets null.
					VariableNode variableNode = this.Parent as VariableNode;
					if (variableNode != null && variableNode.BasedOn != null &&
						((BasedOnReference)variableNode.BasedOn).BasedOn == BasedOnType.Attribute)
					{
						value = new BasedOnReference(((BasedOnReference)variableNode.BasedOn).ObjKey);
						return true;
					}
					value = null;
					return true;
				}
				case "DataProviderItemValues":
				{
					// Reads DataProvider from the supplied property bag, the same source the
					// visibility and validity rules use, rather than from this node's property.
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						// The item value should match the field being entered, so its type comes
						// from the parent attribute or variable. GetDataType throws for any other
						// parent, so other parents get no default.
						if (this.Parent is AttributeNode || this.Parent is VariableNode)
						{
							eDBType dataType = GetDataType(this.Parent);
							// Picks the first leaf field whose type matches the parent's type.
							// Example: an integer parent attribute gets the name of the first
							// integer leaf in the output SDT, or null if there is none.
							value = GetFirstSDTItemByType(dataProvider, dataType);
						}
					}
					return true;
				}
				case "DataProviderItemDescriptions":
				{
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						// Descriptions are matched only against VARCHAR, compared exactly. An
						// output SDT with only other text types therefore yields null.
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					}
					return true;
				}
				case "EmptyItemText":
				{
					// A FilterNode parent gets GX_AllItems; every other parent gets
					// GX_EmptyItemText.
					if (this.Parent is FilterNode)
					{
						value = "GX_AllItems";
						return true;
					}
					value = "GX_EmptyItemText";
					return true;
				}
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
				
		/// <summary>
		/// Each case reads the control settings from the supplied bag rather than from this node.
		/// Names not listed throw, so a new property that carries a visible resolver attribute
		/// needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
				{
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				}
				case "ControlTitle":
				{
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
					       propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;					
				}
				// Direction applies only to radio buttons.
				case "RadioDirection": { return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton; }
				case "Suggest" :
				case "InputType" :
				{
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				}
				case "DataSourceFrom" :
				{
					// Only dynamic combo boxes choose between attributes and a data provider.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				}
				case "ItemValues" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					Suggest_Enum suggest = propertyBag.GetPropertyValue<Suggest_Enum>("Suggest");
					DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					InputType_Enum inputType = propertyBag.GetPropertyValue<InputType_Enum>("InputType");
					// Example: a DynamicComboBox with DataSourceFrom Attributes shows ItemValues;
					// with DataProvider it hides it. An Edit with Suggest None shows it only when
					// InputType is Descriptions.
					bool res = (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider) || 
						(controlType == ControlType_Enum.Edit && (suggest != Suggest_Enum.None || inputType == InputType_Enum.Descriptions));
					return res;
				}
				case "ItemDescriptions" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					InputType_Enum inputType = propertyBag.GetPropertyValue<InputType_Enum>("InputType");
					// Unlike ItemValues, this ignores Suggest: an edit shows descriptions only for
					// the Descriptions input type.
					return ((controlType == ControlType_Enum.Edit && inputType == InputType_Enum.Descriptions) || 
						(controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider));
				}
				case "SortDescriptions" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Every dynamic combo box shows this, whatever its data source; an edit shows
					// it only with suggest on.
					return (controlType == ControlType_Enum.DynamicComboBox || 
						(controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None));
				}
				case "FilterOperator" :
				case "CaseSensitive" :
				case "SuggestMaxItems" :
				{
					// These suggest tuning options appear only on an Edit whose Suggest is not
					// None.
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
				}
				case "EmptyItem" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				}
				case "EmptyItemText" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Needs EmptyItem to be true as well as one of the same three control types
					// that show EmptyItem.
					return (propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						(controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton));
				}
				case "Conditions" :
				case "InstantiatedAttributes" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Every dynamic combo box shows conditions, including one fed by a data
					// provider. An edit shows them only with suggest or the Descriptions input
					// type.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;
					return (controlType == ControlType_Enum.Edit &&
						(propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None ||
						propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
				}
				case "Values" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// A static value list applies only to radio buttons and plain combo boxes.
					return (controlType == ControlType_Enum.RadioButton || controlType == ControlType_Enum.ComboBox);
				}
				case "DataProvider" :
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters" :
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The data-provider group appears only on a DynamicComboBox whose
					// DataSourceFrom is DataProvider.
					return controlType == ControlType_Enum.DynamicComboBox &&
						DataSourceFrom_Enum.DataProvider == propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				}
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		
		/// <summary>
		/// For most names a value is required only under the same conditions that make the property
		/// visible; in every other case the value passes.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch(propertyName)
			{
				case "CheckedValue" :
				case "UncheckValue" :
				{
					ControlType_Enum checkBoxType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// value as string gives null for non-string values, so those fail along with
					// null and empty strings.
					if (checkBoxType == ControlType_Enum.CheckBox)
						return (!string.IsNullOrEmpty(value as string));
					else
						return true;
				}
				case "ItemValues" :
				{
					ControlType_Enum editControlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (editControlType == ControlType_Enum.Edit)
					{
						Suggest_Enum suggest = propertyBag.GetPropertyValue<Suggest_Enum>("Suggest");
						// An edit needs item values once suggest is on or descriptions are
						// entered.
						if (suggest != Suggest_Enum.None || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (editControlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
						return value != null;
					return true;
				}
				case "ItemDescriptions" :
				{
					ControlType_Enum editControlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (editControlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (editControlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.DataProvider)
						return value != null;
					return true;
				}
				case "DataProviderItemValues":
				{
					DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

					// A null value passes. A non-null one must name an item in the data provider's
					// output SDT. A missing provider also passes, because the helper treats it as
					// a match.
					if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);				
					
					return true;
				}
				case "DataProviderItemDescriptions" :
				{
					DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

					if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					
					return true;
				}
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Treats a null provider as a match, so the field is not flagged before a provider is
		/// chosen.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;			

			// Resolves the provider's OutputSDT reference in the model and looks up
			// value.ToString() as an item of the structure's root.
			return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root).GetItem(value.ToString()) != null; 
		}

		/// <summary>
		/// Null in gives null out. A reference to an object that is not a DataProvider also gives
		/// null because of the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the items of the output SDT's root and returns the Name of the first leaf whose
		/// type equals the given one. It returns null when none does.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root).GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			}
			return null;
		}

		/// <summary>
		/// An attribute node gives its attribute's type. A variable node gives the type of its
		/// based-on typed object. Any other node throws, so callers check the parent kind first.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			
			if(node is AttributeNode)
			{
				return ((Jalnora.Genexus.Common.Objects.Attribute)((node as AttributeNode).Attribute).GetKBObject(this.FormDesignerPart.Model)).Type;
			}

			if(node is VariableNode)
			{
				return (((VariableNode)node).BasedOn as BasedOnReference).GetTypedObject(this.FormDesignerPart.Model).Type;
			}
			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Writes the ControlType text first, then the keys for that type. Dictionary.Add throws
		/// ArgumentException on a duplicate key, so the caller must pass a dictionary that has none
		/// of these keys yet. A type with no case gets only the ControlType entry.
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
		/// Maps each control type to its output text; an unlisted value gives null.
		/// </summary>
		private string GetControlTypeValue(ControlType_Enum controlType_Enum)
		{
			switch(controlType_Enum)
			{
				case ControlType_Enum.Edit : 
					return "Edit";
				case ControlType_Enum.ComboBox :
					return "Combo Box";
				case ControlType_Enum.DynamicComboBox :
					return "Dynamic Combo Box";
				case ControlType_Enum.CheckBox :
					return "Check Box";
				case ControlType_Enum.RadioButton :
					return "Radio Button";
				default :
					return null;
			}			
		}

		/// <summary>
		/// Writes the attribute-based and the data-provider entries alike, each only when set.
		/// InputType, FilterOperator, sort, EmptyItem and EmptyItemText are written every time,
		/// even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);

			// A DataSourceFrom value other than these two writes no DataSourceFrom entry.
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if(this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (this.DataProvider != null)
			{
				properties.Add("DataProvider", this.DataProvider);
			}
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);
			if (this.ItemValues != null)
			{
				// Writes the name of the model object with ItemValues' ObjKey. Unlike the edit
				// writer, this one does not check BasedOn.
				properties.Add("ControlItemValues", 
					Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (this.ItemDescriptions != null)
			{
				// Only attribute-based descriptions are written; other based-on kinds are dropped.
				if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", 
						Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}
			// Field names inside the output SDT, written as they are.
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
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
		/// EmptyItemText is written only when EmptyItem is true.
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
				// Serializes the value list with its TypeDescriptor converter.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// Both check values are written even when null; IsValid is where they are required to be
		/// non-empty.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}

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
			// The direction and the other enums are written as their integer values.
			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
		}

		/// <summary>
		/// Suggest is written as an integer under EditAutocomplete. ItemValues is written only when
		/// it is attribute-based.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
			
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", 
					Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (this.ItemDescriptions != null)
			{
				if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", 
						Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}
			// Conditions whose text is only whitespace are left out.
			if(this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}
			if(this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}


		/// <summary>
		/// A variable parent yields the model object named by its based-on ObjKey; an attribute
		/// parent yields its attribute object. Either one gives null when its reference is missing.
		/// Any other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if ((this.Parent as VariableNode) != null)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					return KBObject.Get(this.FormDesignerPart.Model, ((BasedOnReference)(this.Parent as VariableNode).BasedOn).ObjKey) as ITypedObject;
				}
				return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				}
				return null;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);	
			}
		}

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
