using System;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode: Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
 	{

		#region Node Properties

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Description(""), Category("Control Info")]
		public ControlType_Enum ControlType { get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(Artech.Genexus.Common.Properties.ATT.Suggest_Enum.ValueOff)]
		[Category("Control Info")]
		public Artech.Genexus.Common.Properties.ATT.Suggest_Enum Suggest { get { return GetPropertyValue<Artech.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public Artech.Genexus.Common.Properties.ATT.InputType_Enum InputType { get { return GetPropertyValue<Artech.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom { get { return GetPropertyValue<Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.DataProvider))]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public Artech.Architecture.Common.Objects.KBObjectReference DataProvider { get { return GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public Artech.Genexus.Common.CustomTypes.ObjectParametersType Parameters { get { return GetPropertyValue<Artech.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues { get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions { get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemValues { get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemDescriptions { get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool SortDescriptions { get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator { get { return GetPropertyValue<Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive { get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems { get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem { get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText { get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle { get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue { get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue { get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(Artech.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection { get { return GetPropertyValue<Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Artech.Genexus.Common.CustomTypes.ConditionType Conditions { get { return GetPropertyValue<Artech.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Artech.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes { get { return GetPropertyValue<Artech.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); } }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Control Info")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ControlType")]
		public Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type Values { get { return GetPropertyValue<Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); } }

		#endregion

		#region Node Property Default Values Resolver
		public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
				{
					if (this.Parent is VariableNode)
					{
						VariableNode variableParent = this.Parent as VariableNode;
						if (variableParent.BasedOn != null && variableParent.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
						{
							value = new BasedOnReference(variableParent.BasedOn.ObjKey);
							return true;
						}
					}
					value = null;
					return true;
				}
				case "DataProviderItemValues":
				{
					Artech.Genexus.Common.Objects.DataProvider dataProvider;
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					if (dataProvider != null && !(this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null))
					{
						eDBType dataType;
						dataType = GetDataType(this.Parent as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode);
						value = GetFirstSDTItemByType(dataProvider, dataType);
						return true;
					}
					value = null;
					return true;
				}
				case "DataProviderItemDescriptions":
				{
					Artech.Genexus.Common.Objects.DataProvider dataProvider;
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					if (dataProvider != null)
					{
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
						return true;
					}
					value = null;
					return true;
				}
				case "EmptyItemText":
				{
					if ((this.Parent is FilterNode))
					{
						value = "GX_AllItems";
						return true;
					}
					value = "GX_EmptyItemText";
					return true;
				}
				default:
				{
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
		}
		#endregion

		#region Node Property Visible Resolver
		public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SortDescriptions":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;
					return (controlType == ControlType_Enum.Edit)
						&& (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.ValueOff);
				}
				case "ItemValues":
				{
					ControlType_Enum controlType;
					ATT.DataSourceFrom_Enum dataSourceFrom;
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						ATT.Suggest_Enum suggest = propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest");
						return (suggest != ATT.Suggest_Enum.ValueOff)
							|| (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;
				}
				case "ItemDescriptions":
				{
					ControlType_Enum controlType;
					ATT.DataSourceFrom_Enum dataSourceFrom;
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;
				}
				case "ControlTitle":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.CheckBox) || (controlType == ControlType_Enum.RadioButton));
				}
				case "InputType":
				case "Suggest":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.Edit));
				}
				case "DataSourceFrom":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox);
				}
				case "FilterOperator":
				case "SuggestMaxItems":
				case "CaseSensitive":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ((controlType == ControlType_Enum.Edit))
						&& (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.ValueOff);
				}
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProvider":
				case "Parameters":
				{
					ControlType_Enum controlType;
					ATT.DataSourceFrom_Enum dataSourceFrom;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return (controlType == ControlType_Enum.DynamicComboBox) && (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);
				}
				case "CheckedValue":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.CheckBox);
				}
				case "UncheckValue":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.CheckBox);
				}
				case "RadioDirection":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.RadioButton);
				}
				case "EmptyItemText":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				}
				case "Conditions":
				case "InstantiatedAttributes":
				{
					ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;
					if (controlType != ControlType_Enum.Edit)
						return false;
					ATT.Suggest_Enum suggest = propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest");
					return suggest != ATT.Suggest_Enum.ValueOff || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
				}
				case "EmptyItem":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.DynamicComboBox
								|| controlType == ControlType_Enum.ComboBox
								|| controlType == ControlType_Enum.RadioButton);
				}
				case "Values":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return (controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				}
				default:
				{
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
				}
			}
		}
		#endregion

		#region Node Property Valid Resolver
		public bool IsValid(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
				{
					ControlType_Enum controlType;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType != ControlType_Enum.CheckBox)
						return true;
					return !string.IsNullOrEmpty(value as string);
				}
				case "ItemValues":
				{
					ControlType_Enum controlType;
					ATT.DataSourceFrom_Enum dataSourceFrom;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.ValueOff
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
					{
						return value != null;
					}
					return true;
				}
				case "ItemDescriptions":
				{
					ControlType_Enum controlType;
					ATT.DataSourceFrom_Enum dataSourceFrom;
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
					{
						return value != null;
					}
					return true;
				}
				case "DataProviderItemValues":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom;
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				}
				case "DataProviderItemDescriptions":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom;
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				}
				default:
				{
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
				}
			}
		}

		private bool SDTDataProviderContainsItem(Artech.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.SDT)
					.SDTStructure
					.Root
					.GetItem(value.ToString()) != null;
		}
		#endregion

		#region Auxiliar Methods

		private Artech.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Artech.Architecture.Common.Objects.KBObjectReference objectReference)
		{	
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.DataProvider;
		}

		private object GetFirstSDTItemByType(Artech.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			foreach (Artech.Genexus.Common.Parts.SDT.SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<Artech.Genexus.Common.Parts.SDT.SDTItem>())
			{
				if (item.IsLeafItem)
				{
					if (item.Type == type)
					{
						return item.Name;
					}
				}
			}
			return null;

		}

		private eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			if(node is AttributeNode)
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type;
			if(node is VariableNode)
				return (node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			throw new Exception.SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(this.ControlType));
			switch (this.ControlType)
			{
				case ControlType_Enum.Edit:
				{
					this.SetEditControlInfo(ref properties);
					break;
				}
				case ControlType_Enum.CheckBox:
				{
					this.SetCheckBoxControlInfo(ref properties);
					break;
				}
				case ControlType_Enum.ComboBox:
				{
					this.SetComboBoxControlInfo(ref properties);
					break;
				}
				case ControlType_Enum.DynamicComboBox:
				{
					this.SetDynamicComboBoxControlInfo(ref properties);
					break;
				}
				case ControlType_Enum.RadioButton:
				{
					this.SetRadioButtonControlInfo(ref properties);
					break;
				}
			}
		}

		private string GetControlTypeValue(ControlType_Enum controlType_Enum)
		{
			switch (controlType_Enum)
			{
				case ControlType_Enum.ComboBox:
					return "Combo Box";
				case ControlType_Enum.CheckBox:
					return "Check Box";
				case ControlType_Enum.DynamicComboBox:
					return "Dynamic Combo Box";
				case ControlType_Enum.RadioButton:
					return "Radio Button";
				case ControlType_Enum.Edit:
					return "Edit";
			}
			return null;
		}

		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);
			if (this.ItemValues != null && this.ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
		}

		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}

		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
			if (this.ItemValues != null && this.ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}
		#endregion

		#region Get Type Information

		public Artech.Genexus.Common.ITypedObject GetTypedObject()
		{
			switch (this.Parent)
			{
				case VariableNode variableParent:
					if (variableParent.BasedOn == null)
						return null;
					return KBObject.Get(this.FormDesignerPart.Model, variableParent.BasedOn.ObjKey) as Artech.Genexus.Common.ITypedObject;
				case AttributeNode attributeParent:
					if (attributeParent.Attribute == null)
						return null;
					return attributeParent.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.ITypedObject;
				default:
					throw new Exception.SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
