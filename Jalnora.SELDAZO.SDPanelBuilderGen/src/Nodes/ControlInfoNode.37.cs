/*
 * Describes the editing control of an attribute or variable in the panel designer, keeping every
 * property in the node's property bag. The designer calls IsVisibleProperty, IsValid and
 * GetDefaultValue by property name to decide what to show, what to accept and what to prefill,
 * mostly from ControlType, Suggest, InputType and DataSourceFrom. Defaults and checks for data
 * provider fields read the output SDT of the chosen data provider and match it to the parent
 * node's data type. At build time SetControlInfoProperties writes a flat name/value dictionary
 * whose keys depend on the control type. GetTypedObject resolves the type of the parent attribute
 * or variable, and a property name a resolver does not handle raises SDPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ NodeDefinition("ControlInfo", false, @"LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType") ]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties

		/// <summary>
		/// Most visibility and validity rules below, and the choice of builder in
		/// SetControlInfoProperties, branch on this value.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[ Description("")]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); } 
			set { SetPropertyValue("ControlType", value); } 
		}

		/// <summary>
		/// Shown only when ControlType is Edit; any value other than Off shows FilterOperator,
		/// CaseSensitive, SuggestMaxItems and SortDescriptions and makes ItemValues required.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ DefaultValue(ATT.Suggest_Enum.Off) ]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); } 
			set { SetPropertyValue("Suggest", value); } 
		}


		/// <summary>
		/// Shown only for Edit controls, where Descriptions makes ItemValues and ItemDescriptions
		/// visible and required; the dynamic combo builder also writes it as an integer although it
		/// is hidden there.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); } 
			set { SetPropertyValue("InputType", value); } 
		}


		/// <summary>
		/// Shown only for DynamicComboBox; choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows DataProvider, Parameters and the two DataProviderItem
		/// properties instead.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ DefaultValue(ATT.DataSourceFrom_Enum.Attribute) ]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); } 
			set { SetPropertyValue("DataSourceFrom", value); } 
		}

		/// <summary>
		/// Limited to data provider objects; its output SDT supplies the defaults and the validity
		/// checks of DataProviderItemValues and DataProviderItemDescriptions.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[ KBObjectReferenceSettings(typeof(DataProvider)) ]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); } 
			set { SetPropertyValue("DataProvider", value); } 
		}

		/// <summary>
		/// Defaulted by GetDefaultValue from a parent variable based on an attribute; must be
		/// non-null for an Edit with suggest or description input, and for a dynamic combo that
		/// does not read a data provider.
		/// </summary>
		[ DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
		[ Category("Control Info") ]
		[ NodePropertyDefinition ]
		[ BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[ BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Unlike ItemValues, an Edit needs it only when InputType is Descriptions, so turning on
		/// Suggest alone does not show it; the builders write it only when it references an
		/// attribute.
		/// </summary>
		[ NodePropertyDefinition ]
		[ DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
		[ Category("Control Info") ]
		[ BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[ BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); } 
			set { SetPropertyValue("ItemDescriptions", value); } 
		}
		
		/// <summary>
		/// Holds the name of an item of the data provider's output SDT; IsValid accepts a name only
		/// if that SDT's root finds an item under it.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[ BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[ BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[ DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
		[ Description("ItemValues") ]
		[ BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); } 
			set { SetPropertyValue("DataProviderItemValues", value); } 
		}
		
		/// <summary>
		/// Defaults to the first VARCHAR leaf of the data provider's output SDT, whatever the
		/// parent's own type.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[ BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[ BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[ DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
		[ Description("ItemDescriptions") ]
		[ BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]		
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); } 
			set { SetPropertyValue("DataProviderItemDescriptions", value); } 
		}
		
		/// <summary>
		/// Shown for a dynamic combo, or for an Edit whose Suggest is not Off; both builders write
		/// it as ControlSortDescription.
		/// </summary>
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[ BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[ DefaultValue(true) ]
		[ DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); } 
			set { SetPropertyValue("SortDescriptions", value); } 
		}

		/// <summary>
		/// FilterOperator, CaseSensitive and SuggestMaxItems are shown only for an Edit whose
		/// Suggest is not Off; the operator is written as its integer value by both the Edit and
		/// dynamic combo builders.
		/// </summary>
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written as MaxItems, and only by the Edit builder.
		/// </summary>
		[DescriptionHelper("Maximum number of records used in suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		public int  SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Shown for DynamicComboBox, ComboBox and RadioButton; all three builders write it as
		/// AddEmptyItem.
		/// </summary>
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[ BaseDesignerNodeVisibleResolver("ControlType")]
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); } 
			set { SetPropertyValue("EmptyItem", value); } 
		}

		/// <summary>
		/// Visible only while EmptyItem is true; combo and radio builders write it only then, while
		/// the dynamic combo builder writes it in every case.
		/// </summary>
		[ BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[ NodePropertyDefinition ]
		[ Category("Control Info") ]
		[ DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).") ]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); } 
			set { SetPropertyValue("EmptyItemText", value); } 
		}

		/// <summary>
		/// Shown only for CheckBox and RadioButton, yet the check box, combo box and radio button
		/// builders each write it whenever it is not null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For a CheckBox, IsValid rejects a null or empty CheckedValue or UncheckValue; for other
		/// control types any value passes.
		/// </summary>
		[ BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[ BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Shown only for radio buttons and written as the integer ControlDirection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Conditions and InstantiatedAttributes are shown for a dynamic combo, and for an Edit
		/// whose Suggest is not Off or whose InputType is Descriptions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); } 
			set { SetPropertyValue("Conditions", value); } 
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]		
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Shown for ComboBox and RadioButton; the builders turn it into the ControlValues string
		/// through the TypeDescriptor converter registered for its type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Shown under the same rule as DataProvider and written as raw data under
		/// DataProviderParameters.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); } 
			set { SetPropertyValue("Parameters", value); } 
		}

		#endregion

		#region INodeGetDefaultValue methods

		/// <summary>
		/// Returns true for each handled name even when the value is null, so a null default is
		/// still an answer; any other name throws with the name and this node's path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "ItemValues")
			{
				// Only a variable parent based on an attribute yields a default; attribute
				// parents, other parents and variables with no attribute base get null.
				if (Parent is VariableNode)
				{
					VariableNode variableNode = Parent as VariableNode;
					if (variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
					{						
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
						return true;
					}
					else
					{
						value = null;
						return true;
					}
				}
				else
				{
					value = null;
					return true;
				}
			}
			else if (propertyName == "DataProviderItemValues")
			{
				// The data provider comes from the bag passed in; a null reference, or one that
				// does not resolve to a DataProvider, leaves the default null.
				var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

				value = null;
				
				// A variable parent without BasedOn gets no default, because GetDataType reads the
				// type through BasedOn. A parent that is neither an attribute nor a variable makes
				// GetDataType throw. Example: a numeric parent attribute and SDT leaves Name
				// (VARCHAR) then Code (numeric) give the default Code.
				VariableNode parentVariable = Parent as VariableNode;
				if (dataProvider != null && (parentVariable == null || parentVariable.BasedOn != null))
				{
					value = GetFirstSDTItemByType(dataProvider, GetDataType(Parent as BaseDesignerNode));
				}
				return true;
			}
			else if (propertyName == "DataProviderItemDescriptions")
			{
				var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

				value = null;
				
				if (dataProvider != null)
				{
					value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
				}
				return true;
			}
			else if (propertyName == "EmptyItemText")
			{
				// A FilterNode parent gets a different text key from every other parent.
				if (this.Parent is FilterNode)
				{
					value = "GX_AllItems";
				}
				else
				{
					value = "GX_EmptyItemText";
				}
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeIsVisibleProperty methods

		/// <summary>
		/// Reads the controlling values from the passed bag, not from this node's properties, and
		/// throws for any name not listed in the switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				#region Control Type Dependant
				case "ControlTitle":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				case "CheckedValue":
				case "UncheckValue":
					{
						if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				case "RadioDirection":
					{
						if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				case "Values":
					{
						var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
					}
				case "EmptyItemText":
					{
						var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// Needs both EmptyItem true and a list control, so check boxes and edits
						// never show the text even if EmptyItem is set.
						if(propertyBag.GetPropertyValue<bool>("EmptyItem")
							&& (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.RadioButton || controlType == ControlType_Enum.ComboBox))
						{
							return true;
						}
						return false;
					}
				case "EmptyItem":
					{
						var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
					}
				case "SortDescriptions":
					{
						var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// Example: Edit with Suggest Off hides it, Edit with Suggest on shows it,
						// and a dynamic combo shows it whatever Suggest holds.
						if (controlType == ControlType_Enum.DynamicComboBox)
							return true;
						if (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Off)
							return true;
						return false;
					}
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				#endregion
				#region Check DataSourceFrom
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				// For an Edit, either suggest or description input shows the values attribute; the
				// descriptions case below needs description input only.
				case "ItemValues":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
						{
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Off
								|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						}
						else if (controlType == ControlType_Enum.DynamicComboBox)
						{
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						}
						else
						{
							return false;
						}
					}
				case "ItemDescriptions":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						var controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
						{
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						}
						else if (controlType == ControlType_Enum.DynamicComboBox)
						{
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						}
						else
						{
							return false;
						}
					}
				// These four share one rule: shown only for a dynamic combo whose DataSourceFrom
				// is DataProvider.
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
				case "DataProvider":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						return controlType == ControlType_Enum.DynamicComboBox
							&& dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
					}
				#endregion 
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					{
						if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") == ATT.Suggest_Enum.Off)
							{
								return false;
							}
							return true;
						}
						return false;
					}
				case "InstantiatedAttributes":
				case "Conditions":
					{
						// A dynamic combo always shows them; an Edit shows them when Suggest is
						// not Off or when InputType is Descriptions.
						ControlType_Enum controlTypeForVisibleResolver = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlTypeForVisibleResolver == ControlType_Enum.DynamicComboBox)
						{
							return true;
						}
						if (controlTypeForVisibleResolver == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Off)
							{
								return true;
							}
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						}
						return false;
					}
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));

		}

		#endregion

		#region INodeIsValidProperty methods

		/// <summary>
		/// Each required-value rule here matches the case in which IsVisibleProperty shows the
		/// property, so a hidden property always passes; unknown names throw.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.CheckBox)
						{
							// The as cast gives null for a value that is not a string, so such a
							// value is rejected like an empty one.
							return !string.IsNullOrEmpty(value as string);
						}
						return true;
					}
				case "ItemValues":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

						switch (controlType)
						{
							case ControlType_Enum.Edit:
								if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Off
									|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								{
									return value != null;
								}
								break;
							case ControlType_Enum.DynamicComboBox:
								if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
								{
									return value != null;
								}
								break;
						}
						return true;
					}
				case "ItemDescriptions":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

						switch (controlType)
						{
							case ControlType_Enum.Edit:
								if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								{
									return value != null;
								}
								break;
							case ControlType_Enum.DynamicComboBox:
								if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
								{
									return value != null;
								}
								break;
						}
						return true;
					}
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					// Only checked when the source is DataProvider and a value is set; a null
					// value is accepted here.
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
					{
						return SDTDataProviderContainsItem(
							       KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")),
							       value, propertyName == "DataProviderItemDescriptions");
					}
					return true;
				}
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Accepts any value when no data provider resolves; otherwise looks up the value's string
		/// form through the output SDT's root item.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider==null)
				return true;
			var sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			return sdt.SDTStructure.Root.GetItem(value.ToString())!=null;
		}

		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			// The as cast gives null when the reference points to an object that is not a
			// DataProvider.
			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the items the SDT root returns, in order, and returns the name of the first leaf
		/// whose type equals the one asked for, or null when none matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			var sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			foreach (SDTItem sdtItem in sdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>())
			{
				if (sdtItem.IsLeafItem && sdtItem.Type == type)
				{
					return sdtItem.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// Attribute nodes give the attribute's type and variable nodes the type of their BasedOn
		/// object; any other node throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				var attr = ((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return attr.Type;
			}
			else if (node is VariableNode)
			{
				return ((VariableNode) node).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}

		#endregion
		
		#region Build control info

		/// <summary>
		/// Every builder uses Dictionary.Add, so the caller's dictionary must not already hold any
		/// key written here or Add throws ArgumentException. ControlType goes first; an unmapped
		/// type writes a null label and no further keys.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, Object> properties)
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
		/// Maps each known control type to its label for the build output; any other value yields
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

		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);

			// DataSourceFrom values other than Attribute and DataProvider write no DataSourceFrom
			// key at all.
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
				// The name is looked up by the reference's entity key in the designer part's
				// model.
				properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model,DataProvider.EntityKey).Name);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			// Unlike the Edit builder, this writes the values item's name without checking that it
			// is based on an attribute.
			if (ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model,((BasedOnReference)ItemValues).ObjKey).Name);
			}
	
			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model,((BasedOnReference)ItemDescriptions).ObjKey).Name);
				}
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
				properties.Add("ControlWhere", Conditions.Data);
			
			if(InstantiatedAttributes!=null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			// These four keys are written in every dynamic combo, including EmptyItemText when
			// EmptyItem is false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
	
			// AddEmptyItem is always written, and EmptyItemText only when EmptyItem is true.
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

		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			// Both values are added even when null; IsValid is what demands them for a CheckBox.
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
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}

			// The direction is written as its integer value.
			properties.Add("ControlDirection", (int)RadioDirection);

			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// Suggest is written as its integer value under the key EditAutocomplete.
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null)
			{
				if (ItemValues.BasedOn == BasedOnType.Attribute)
				{	
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model,((BasedOnReference)ItemValues).ObjKey).Name);
				}
			}

			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ((BasedOnReference) ItemDescriptions).ObjKey).Name);
				}
			}

			// Conditions whose text is blank after trimming are left out, so a whitespace-only
			// condition writes no ControlWhere key.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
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

		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Attribute parents give the attribute object and variable parents the object their
		/// BasedOn key points to, or null when those are unset; any other parent throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (Parent is AttributeNode)
			{
				if ((Parent as AttributeNode).Attribute != null)
				{
					return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			else if (Parent is VariableNode)
			{
				if ((Parent as VariableNode).BasedOn != null)
				{
					return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			else
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
