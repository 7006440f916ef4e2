/*
 * Holds the control settings (control type, suggest, data source, item values, check values, radio
 * options) for the attribute or variable node that is this node's parent. Each setting is stored
 * in the base node's property bag under its own name. The framework calls IsVisibleProperty,
 * IsValid and GetDefaultValue with a property name and a bag; each switches on that name, most
 * cases read ControlType from the bag, and a name without a case throws SDPanelDesignerException.
 * Default and validation cases that involve a data provider resolve the DataProvider reference
 * against FormDesignerPart.Model and inspect the root level of its OutputSDT.
 * SetControlInfoProperties flattens the settings into a string-keyed dictionary: a control type
 * label, then only the keys that type uses.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Artech.Common.Properties;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Helpers.Structure;
	using Artech.Udm.Framework;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using LanviRa.Resources;

	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, ImageProperties="ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties

		#region General
		/// <summary>
		/// Each property reads and writes the bag under a key equal to its own name. The resolver
		/// methods below switch on the same strings and read sibling values by them, so a rename
		/// must change every matching string literal, or the resolvers fall to their throwing
		/// default branch.
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition()]
		public ControlType_Enum ControlType
		{
			get	{ return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for an Edit control. SetEditControlInfo exports it as
		/// the integer EditAutocomplete, and any value other than No turns on the suggest-related
		/// visibility and validation rules.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum.No)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get	{ return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for a DynamicComboBox. It picks which item source
		/// applies: with DataProvider, the DataProvider, Parameters and DataProviderItem*
		/// properties are shown; otherwise ItemValues and ItemDescriptions are shown.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get	{ return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// GetDefaultValue and IsValid read this reference from the bag and resolve it with
		/// KBObjectReferenceToDataProvider. They treat a missing or non-DataProvider reference as
		/// "no provider": they then produce a null default and pass validation.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinitionAttribute()]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get	{ return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get	{ return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// The default comes from a VariableNode parent whose BasedOn is a KB object reference. It
		/// is required (non-null) for an Edit with Suggest on or InputType Descriptions, and for a
		/// DynamicComboBox that does not take its items from a data provider.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues
		{
			get	{ return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get	{ return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the root level of the data provider's output SDT. The
		/// default is the first leaf item whose type equals the parent attribute's or variable's
		/// type. A non-null value is valid only if the root level has an item of that name.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues
		{
			get	{ return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first VARCHAR leaf item of the data provider's output SDT. Validation
		/// uses the same root-level name lookup as DataProviderItemValues.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get	{ return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Visible for every DynamicComboBox and for an Edit with Suggest on. It is exported as
		/// ControlSortDescription by the dynamic combo and edit exporters.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool SortDescriptions
		{
			get	{ return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[DescriptionHelper("Filter operator used to select suggest options.")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get	{ return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get	{ return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Shown only for an Edit with Suggest on, and exported only by SetEditControlInfo, under
		/// the key MaxItems.
		/// </summary>
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		public int SuggestMaxItems
		{
			get	{ return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get	{ return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on the parent: a FilterNode parent gets "GX_AllItems" and any other
		/// parent gets "GX_EmptyItemText". It stays hidden while EmptyItem is false.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string EmptyItemText
		{
			get	{ return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get	{ return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For a CheckBox this must be a non-empty string. For other control types any value passes
		/// IsValid.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get	{ return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get	{ return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Horizontal)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get	{ return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Shown for every DynamicComboBox, and for an Edit with Suggest on or InputType
		/// Descriptions. The edit exporter drops it when its text is blank after trimming; the
		/// dynamic combo exporter only checks for null.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition()]
		public ConditionType Conditions
		{
			get	{ return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get	{ return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}


		/// <summary>
		/// Shown for ComboBox and RadioButton. On export it becomes a single string produced by the
		/// TypeDescriptor converter for its runtime type.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		public CT_GXTXVAL_type Values
		{
			get	{ return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}


		#endregion 
		#endregion
		#region Interops

		#region GetDefaultValue
		
		/// <summary>
		/// Returns true whenever it does not throw, so callers must treat a null value as a
		/// resolved "no default" rather than a failure. Example: with no DataProvider set, both
		/// DataProviderItem* cases yield value null and true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "DataProviderItemValues":
				{
					// The DataProvider is read from the passed bag rather than from this node, so
					// the default follows the value being edited.
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					
					value = null;

					// GetDataType throws when the parent is neither an AttributeNode nor a
					// VariableNode, so this default needs one of those two parents.
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)Parent));
					
					break;
				}

				case "DataProviderItemDescriptions":
				{
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				
					value = null;

					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					
					break;
				}

				case "ItemValues":
				{
					value = null;

					// An AttributeNode parent, or a variable whose BasedOn is not a KB object
					// reference, gives a null default.
					if (Parent is VariableNode)
					{
						VariableNode basedOnNode = Parent as VariableNode;

						if (basedOnNode.BasedOn != null && basedOnNode.BasedOn.BasedOn == BasedOnType.KBObjectReference)
							value = new BasedOnReference((EntityKey)basedOnNode.BasedOn.ObjKey);
					}

					break;
				}

				case "EmptyItemText":
				{
					// Unlike the other cases, this one always sets a non-null string.
					if (this.Parent is FilterNode)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					break;
				}
			

				default:
				
					// Reaching here means a resolver attribute names a property that has no case;
					// the message includes the name and this node's Path.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return true;
		}

		#endregion

		#region IsVisibleProperty
		
		/// <summary>
		/// The answers depend only on values in the passed bag, never on this node's stored
		/// properties. Example: an Edit with Suggest No and InputType Descriptions shows Suggest,
		/// InputType, ItemValues, ItemDescriptions, Conditions and InstantiatedAttributes, and
		/// hides SuggestMaxItems, CaseSensitive and FilterOperator.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)		
			{
				case "ItemValues":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					// For an Edit, ItemValues is needed when suggest is on or when descriptions
					// are typed. ItemDescriptions, below, is needed only for the Descriptions
					// input type.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No ||
								propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

					// For a dynamic combo, this is the exact opposite of the DataProvider group
					// further down, so one of the two item-source groups is shown for any
					// DataSourceFrom value.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;

					return false;
				}
				case "ItemDescriptions":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;

					if (controlType == ControlType_Enum.DynamicComboBox)
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;

					return false;
				}
				// These four are visible together, only for a DynamicComboBox taking items from a
				// data provider.
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProvider":
				case "Parameters":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
							propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;
				// SortDescriptions is visible for every DynamicComboBox, and for an Edit only when
				// Suggest is not No.
				case "SortDescriptions":
				{
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
						return true;

					return 	propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
							propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
				}
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") ==  ControlType_Enum.Edit && 
							propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
							propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "Conditions":
				case "InstantiatedAttributes":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;

					return 	controlType == ControlType_Enum.Edit && 
							(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || 
							 propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
				}
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				case "Values":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					return controlType == ControlType_Enum.ComboBox ||
							controlType == ControlType_Enum.RadioButton;
				}
				case "EmptyItem":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					return controlType == ControlType_Enum.DynamicComboBox ||
							controlType == ControlType_Enum.ComboBox ||
							controlType == ControlType_Enum.RadioButton;
				}
				case "EmptyItemText":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					// EmptyItem is checked first, so the text is hidden whenever EmptyItem is
					// false, whatever the control type.
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;

					return controlType == ControlType_Enum.DynamicComboBox ||
							controlType == ControlType_Enum.ComboBox ||
							controlType == ControlType_Enum.RadioButton;
				}
				default:
					
					// Reaching here means a visibility resolver attribute names a property that
					// has no case.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IsValid
		
		/// <summary>
		/// Here value is the candidate for propertyName and propertyBag holds the sibling settings.
		/// Every rule that requires a value mirrors a condition under which IsVisibleProperty shows
		/// the property, so hidden properties always pass.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{		
			switch(propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
				{
					// Both check box values are required. Example: a CheckBox with CheckedValue ""
					// fails, while a ComboBox with the same value passes.
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
						return !String.IsNullOrEmpty(value as string);

					return true;
				}
				case "ItemValues":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (controlType == ControlType_Enum.Edit)
					{
						// Either suggest or the Descriptions input type makes ItemValues mandatory
						// for an Edit. With neither, any value, null included, is accepted.
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)
							return value != null;

						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;

						return true;
					}
					
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						// A dynamic combo using attributes must name its item values. With
						// DataProvider as the source, the DataProviderItem* properties are used
						// instead and this one is not checked.
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
							return value != null;			
					}

					return true;
				}
				case "ItemDescriptions":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return value != null;

						return true;
					}

					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
							return value != null;
					}

					return true;
				}

				// Passes when the source is not DataProvider or the value is null. Otherwise the
				// name must exist in the provider's output SDT root level, and a missing provider
				// passes.
				case "DataProviderItemValues":
				{
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
					{
						if (value != null)
						{
							return this.SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
						}
					}
					
					return true;		  
				}
				case "DataProviderItemDescriptions":
				{
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
					{
						if (value != null)
						{
							return this.SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
						}
					}
					return true;
				}

				default:
				{
					// This message is formatted with the property name only, unlike the other two
					// resolver errors.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
				}
			}
		}

		/// <summary>
		/// A null provider counts as containing the item. Otherwise value.ToString() is looked up
		/// by name in the root level of the provider's output SDT. Example: "CustomerName" passes
		/// only if that root level has an item named CustomerName.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			else
			{
				SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                SDTLevel sdtItemLevel = (outputSdt.SDTStructure).Root as SDTLevel;

                return sdtItemLevel.GetItem(value.ToString()) != null;
			}
		}

		/// <summary>
		/// Returns null both for a null reference and, through the `as` cast, for a reference whose
		/// object is not a DataProvider; callers treat both the same way.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the items returned by GetItems on the output SDT root in order, skipping non-leaf
		/// items, and returns the first matching leaf's name. Example: leaves Id (numeric) and Name
		/// (VARCHAR) with type VARCHAR return "Name"; no match returns null.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;

			foreach (SDTItem item in (outputSdt.SDTStructure).Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem)
					if ((item.Type == type))
						return item.Name;
			}

			return null;
		}

		/// <summary>
		/// Gets the type of the parent's attribute, or of the object a variable is based on. Any
		/// other node kind throws, which makes the DataProviderItemValues default fail.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				AttributeNode attributeNode = node as AttributeNode;

				return (attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
			    VariableNode variableNode = node as VariableNode;	

				return ((ITypedObject)variableNode.BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			}
            throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}


		#endregion

		#region ISetControlInfo Members

		/// <summary>
		/// Adds the label key first, then the keys for the current ControlType. Dictionary.Add
		/// throws on duplicate keys, so the passed dictionary must not already hold any key added
		/// here. A ControlType outside the five cases adds only a null label.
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
		/// Maps each enum value to the display label stored under "ControlType"; a value outside
		/// the five known ones returns null.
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
		/// Optional entries are added only when non-null. FilterOperator, ControlSortDescription,
		/// AddEmptyItem and EmptyItemText are always added, EmptyItemText even when EmptyItem is
		/// false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			properties.Add("InputType", (int)InputType);

			// A DataSourceFrom other than Attributes or DataProvider adds no DataSourceFrom key at
			// all.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			// Reference properties are exported as the name of the object they resolve to in the
			// model, not as the reference itself.
			if (DataProvider != null)
				properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			
			if (ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, (EntityKey)ItemValues.ObjKey).Name);
			
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.KBObjectReference)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, (EntityKey)ItemDescriptions.ObjKey).Name);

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
		/// Unlike the dynamic combo, EmptyItemText is added only while EmptyItem is true, matching
		/// the visibility rule.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}
		
		private void SetCheckBoxControlInfo(ref Dictionary<String, Object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			// Both values are added even when null; IsValid is what requires them to be non-empty.
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<String, Object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			if (Values != null)
					properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			// RadioDirection is exported as its integer value, like the other enum settings.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// ItemValues and ItemDescriptions are exported only when they are based on a KB object
		/// reference; other BasedOn kinds are left out.
		/// </summary>
		private void SetEditControlInfo(ref System.Collections.Generic.Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && (ItemValues.BasedOn == BasedOnType.KBObjectReference))
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, (EntityKey)ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && (ItemDescriptions.BasedOn == BasedOnType.KBObjectReference))
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, (EntityKey)ItemDescriptions.ObjKey).Name);

			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		#endregion 
		#endregion
		#region Overriden

		/// <summary>
		/// A missing attribute or BasedOn reference gives null instead of an exception; only a
		/// parent that is neither an AttributeNode nor a VariableNode throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
					return (this.Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				else
					return null;
			}
			else if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
					return KBObject.Get(FormDesignerPart.Model, (EntityKey)(this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				else
					return null;
			}
			else
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

        /// <summary>
        /// Returns a fixed help page id, independent of any property value.
        /// </summary>
        public override int GetHelpPageId()
		{
			return 20028;
		}
    
		#endregion
	}
}
