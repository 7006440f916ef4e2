/*
 * Defines the designer node that holds a control's display settings for a parent attribute or
 * variable node, and turns those settings into code-generation data. Each property is stored in
 * the node's property bag under its own name. Resolver attributes on the properties route
 * visibility, validity and default-value queries to IsVisibleProperty, IsValid and
 * GetDefaultValue, which switch on the property name and read sibling values from the supplied
 * bag. The data-provider helpers resolve a KBObjectReference to a DataProvider and search the
 * items of its OutputSDT structure. SetControlInfoProperties writes the settings into a
 * dictionary, using one helper per control type, and any unhandled property name makes the
 * resolvers throw SDPanelDesignerException.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;


#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{

		#region Properties

		/// <summary>
		/// Most other properties depend on this one for visibility and validity. The string key
		/// passed to GetPropertyValue and SetPropertyValue must match the case labels used in the
		/// resolver switches.
		/// </summary>
		[Description("")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// The resolvers treat the enum's default value as "no suggest": every check on this
		/// property compares it with default(ATT.Suggest_Enum).
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition, DefaultValue(default(ATT.Suggest_Enum))]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. It chooses between the attribute-based ItemValues and
		/// ItemDescriptions pair and the DataProvider group of properties.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition, DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Resolved through KBObjectReferenceToDataProvider. The items of its OutputSDT supply the
		/// defaults and the validity checks for DataProviderItemValues and
		/// DataProviderItemDescriptions.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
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
		/// The default resolver key "OnParentChange" sends the default request to GetDefaultValue,
		/// which copies the parent variable's attribute reference. A value is required when the
		/// control is an Edit with suggest or Descriptions input, or a DynamicComboBox whose source
		/// is not a DataProvider.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Stored as the plain name of an item in the data provider's output SDT. Its default is
		/// the first leaf item whose type matches the parent's data type, and IsValid checks that
		/// the name exists under the SDT root.
		/// </summary>
		[Description("ItemValues")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Its default is the first VARCHAR leaf item of the data provider's output SDT, whatever
		/// the parent's type.
		/// </summary>
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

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

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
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
		/// Emitted under the key "MaxItems", and only by the Edit generation path.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(5)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Controls whether EmptyItemText is visible. For ComboBox and RadioButton it also controls
		/// whether that text is emitted.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition, DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Its default depends on the parent node type; see GetDefaultValue.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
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
		/// IsValid rejects a null or empty value while ControlType is CheckBox.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition, DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Its Data text is emitted as "ControlWhere". The Edit path skips it when the text is
		/// blank.
		/// </summary>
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

		/// <summary>
		/// Emitted as a single string produced by the TypeDescriptor converter for the value, for
		/// ComboBox and RadioButton only.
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

		#region GetDefaultValue
		/// <summary>
		/// Every handled case returns true, even when value is null, so null reaches the caller as
		/// an explicit default rather than "no default". Unknown names throw. The dataProvider
		/// local is shared by the two data-provider cases.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			switch (propertyName)
			{
				case "ItemValues":
					// Example: a parent VariableNode whose BasedOn is an attribute yields a
					// reference to that same object key. An attribute parent, or a variable based
					// on something else, yields null.
					if (Parent is VariableNode)
					{
						VariableNode parentNode = Parent as VariableNode;
						if (parentNode.BasedOn != null && parentNode.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							value = new BasedOnReference(parentNode.BasedOn.ObjKey);
							return true;
						}
					}
					value = null;
					return true;
				case "DataProviderItemValues":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					// A variable parent with no BasedOn is skipped because GetDataType
					// dereferences BasedOn and would throw.
					if (dataProvider != null && !(Parent is VariableNode && (Parent as VariableNode).BasedOn == null))
					{
						// GetDataType throws for any parent that is neither an attribute node nor
						// a variable node.
						eDBType type = GetDataType(Parent);
						value = GetFirstSDTItemByType(dataProvider, type);
					}
					return true;
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					}
					return true;
				case "EmptyItemText":
					// A parent FilterNode gets a different text token from every other parent.
					if (Parent is FilterNode)
					{
						value = "GX_AllItems";
					}
					else
					{
						value = "GX_EmptyItemText";
					}
					return true;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}
		#endregion

		#region IsVisibleProperty
		/// <summary>
		/// Sibling values come from the supplied bag, not from this node's getters. The answer
		/// therefore follows whatever values the bag currently holds.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				// Example: a DynamicComboBox with DataSourceFrom set to DataProvider shows all
				// four properties. A ComboBox with the same source shows none, because
				// DataSourceFrom is only meaningful for dynamic combos.
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// For an Edit, DataSourceFrom is ignored, since that property is itself
					// visible only for DynamicComboBox. ItemValues appears when suggest is on or
					// the input type is Descriptions.
					if (controlType == ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum) ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// For an Edit, ItemDescriptions needs Descriptions input; suggest alone does
					// not show it, unlike ItemValues.
					if (controlType == ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				case "Suggest":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum);
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Uses the same control-type set as the EmptyItem case, and additionally
					// requires EmptyItem to be true.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						(controlType == ControlType_Enum.DynamicComboBox ||
						controlType == ControlType_Enum.ComboBox ||
						controlType == ControlType_Enum.RadioButton);
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
						propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "SortDescriptions":
					// Always shown for a DynamicComboBox; for an Edit, only while suggest is on.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
						(
							propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && 
							propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum)
					);
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.DynamicComboBox ||
						controlType == ControlType_Enum.ComboBox ||
						controlType == ControlType_Enum.RadioButton;
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Shown for every DynamicComboBox whatever its DataSourceFrom. For an Edit,
					// the condition is the same as the one for ItemValues.
					return controlType == ControlType_Enum.DynamicComboBox ||
						(
							controlType == ControlType_Enum.Edit &&
							(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum) ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
					);
				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		#endregion

		#region IsValid
		/// <summary>
		/// Mirrors the visibility rules. A property that must be filled in under the current
		/// settings is valid only when non-null, and in every other case the method returns true,
		/// so hidden properties never block validation.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "ItemDescriptions":
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Because && binds tighter than ||, this reads as (Edit with Descriptions
					// input) or (DynamicComboBox not fed by a DataProvider). That matches the
					// ItemDescriptions visibility rule.
					if (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions
						|| controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
						
					{
						return value != null;
					}
					else
					{
						return true;
					}
				case "DataProviderItemDescriptions":
					// Only DataSourceFrom is checked here, not ControlType. A null name is
					// accepted, and any other name must exist under the output SDT's root.
					dataSourceFrom= propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
					{
						if (value != null)
						{
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
						}
						else
						{
							return true;
						}
					}
					else
					{
						return true;
					}
				
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Same grouping as above: (Edit with suggest or Descriptions input) or
					// (DynamicComboBox not fed by a DataProvider).
					if (controlType == ControlType_Enum.Edit
							&& (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != default(ATT.Suggest_Enum)
								|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						|| controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)

					{
						return value != null;
					}
					else
					{
						return true;
					}
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
					{
						if (value != null)
						{
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
						}
						else
						{
							return true;
						}
					}
					else
					{
						return true;
					}
				case "UncheckValue":
				case "CheckedValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.CheckBox)
					{
						// The "as string" cast turns a non-string value into null, so non-string
						// values fail just like null or "".
						return !string.IsNullOrEmpty(value as string);
					}
					else
					{
						return true;
					}
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		#endregion

		#region Other methods

		/// <summary>
		/// Returns true when there is no data provider to check against. Otherwise it resolves the
		/// OutputSDT through the model and looks up value.ToString() with GetItem on the
		/// structure's root; a null result means not found. Callers pass only non-null values.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null) return true;
			return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
		}

		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			// Returns null for a null reference. The "as" cast also yields null when the resolved
			// object is not a DataProvider.
			if (objectReference == null) return null;
			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the items that GetItems yields from the output SDT root, in that order, and
		/// returns the Name of the first leaf whose Type equals the requested type. Example: for
		/// items Id (NUMERIC) then Name (VARCHAR), a VARCHAR request returns "Name". The method
		/// returns null when nothing matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem sdtItem in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (sdtItem.Type == type && sdtItem.IsLeafItem)
				{
					return sdtItem.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// An attribute node gives the resolved attribute's type, and a variable node gives the
		/// type of its BasedOn typed object. Any other node throws, so callers must guarantee one
		/// of these two parents.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}

		#endregion

		#region Class Code Generation

		/// <summary>
		/// "ControlType" is always written first, then exactly one helper adds the type-specific
		/// keys. Dictionary.Add throws ArgumentException on a duplicate key, so the dictionary
		/// passed in must not already hold any of these keys. An unhandled control type writes only
		/// "ControlType", with the null value from GetControlTypeValue.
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
		/// Maps each handled control type to the display string the generator expects. Any other
		/// value maps to null.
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
		/// Emits both the attribute-based keys and the data-provider keys, each only when its value
		/// is non-null, whatever DataSourceFrom is. EmptyItemText is written unconditionally here,
		/// while the combo and radio paths write it only when EmptyItem is true.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);

			// Only the two listed enum values produce a "DataSourceFrom" key; any other value adds
			// none.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null) { properties.Add("DataProvider", DataProvider); }
			if (Parameters != null) { properties.Add("DataProviderParameters", Parameters.Data); }
			if (ItemValues != null)
			{
				// The reference is resolved through the model by its object key, and only the
				// object's Name is emitted.
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (DataProviderItemValues != null) { properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues); }
			if (DataProviderItemDescriptions != null) { properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions); }
			if (Conditions != null) { properties.Add("ControlWhere", Conditions.Data); }
			if (InstantiatedAttributes != null) { properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data); }
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// The title is added only when non-null. "AddEmptyItem" is always written, and the
		/// empty-item text only when EmptyItem is true.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null) { properties.Add("ControlTitle", ControlTitle); }
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem) { properties.Add("EmptyItemText", EmptyItemText); }
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// Both branches emit the check and uncheck values; the branch only decides whether
			// "ControlTitle" is added first.
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
				properties.Add("ControlCheckValue", CheckedValue);
				properties.Add("ControlUnCheckValue", UncheckValue);
			}
			else
			{
				properties.Add("ControlCheckValue", CheckedValue);
				properties.Add("ControlUnCheckValue", UncheckValue);
			}
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null) { properties.Add("ControlTitle", ControlTitle); }
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			// The direction is written as the enum's integer value.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem) { properties.Add("EmptyItemText", EmptyItemText); }
		}

		/// <summary>
		/// Suggest is emitted as the integer "EditAutocomplete". Item names are emitted only for
		/// attribute-based references. Conditions are skipped when their text is blank after Trim:
		/// for example, "  " adds no "ControlWhere".
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim())) { properties.Add("ControlWhere", Conditions.Data); }
			if (InstantiatedAttributes != null) { properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data); }
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

		}

		#endregion

		#region Class APIs

		/// <summary>
		/// A variable parent yields the object named by its BasedOn key, or null when there is no
		/// BasedOn. An attribute parent yields its resolved attribute, or null when there is none.
		/// Any other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				return (Parent as VariableNode).BasedOn != null ? KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject : null;
			}
			else if (Parent is AttributeNode)
			{
				return (Parent as AttributeNode).Attribute != null ? (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject : null;
			}
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		#region Help

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion

	}
}
