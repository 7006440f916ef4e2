/*
 * Holds the control settings for a panel item whose parent node is a variable or an attribute, and
 * turns them into a flat dictionary of output properties. Every setting lives in the base node's
 * property bag under a string name. ControlType, Suggest, InputType, DataSourceFrom and EmptyItem
 * decide which other settings IsVisibleProperty shows, which ones IsValid requires, and which ones
 * the per-type writers emit. GetDefaultValue fills defaults from the parent node or from the
 * output structure of a referenced data provider. All model lookups go through
 * FormDesignerPart.Model.
 */
#region Imports

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Helpers.Types;
	using Jalnora.Common.Helpers;

	using Jalnora.Udm.Framework;
	using Jalnora.Udm.Model;

	using Jalnora.Architecture.Common.Descriptors;
	using Jalnora.Architecture.Common.Entities;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Types;
	using Jalnora.Architecture.UI.Framework.Environment;

	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Interfaces;
	using static Jalnora.Genexus.Common.Properties.ATT;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Parts.SDT;

	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

	using LanviRa.Resources;
#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each property's getter and setter key must match, character for character, the case labels
	/// in GetDefaultValue, IsVisibleProperty and IsValid. A property named in a resolver attribute
	/// but missing from the matching switch reaches that method's default branch and throws
	/// SDPanelDesignerException.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties
		#region Control Info properties

		/// <summary>
		/// Almost every other setting's visibility depends on this value. SetControlInfoProperties
		/// also uses it to choose which writer fills the output dictionary.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Defaults to NotSupported. On an Edit control, any other value shows the suggest settings
		/// and makes ItemValues required.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Suggest_Enum.NotSupported)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// On an Edit control, Descriptions shows ItemDescriptions and makes it required. It also
		/// makes ItemValues, Conditions and InstantiatedAttributes visible.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public InputType_Enum InputType
		{
			get { return GetPropertyValue<InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider item names
		/// instead.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Resolved to a data provider through FormDesignerPart.Model. The defaults and validation
		/// of DataProviderItemValues and DataProviderItemDescriptions read that provider's
		/// OutputSDT.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is set only when the parent is a VariableNode
		/// based on an attribute. IsValid requires a value whenever IsVisibleProperty shows it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output structure. IsValid accepts
		/// it only if that structure's root can find an item by this name.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		public String DataProviderItemValues
		{
			get { return GetPropertyValue<String>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first CHARACTER leaf in the output structure, whatever the parent's
		/// type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		public String DataProviderItemDescriptions
		{
			get { return GetPropertyValue<String>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public Boolean SortDescriptions
		{
			get { return GetPropertyValue<Boolean>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public Boolean CaseSensitive
		{
			get { return GetPropertyValue<Boolean>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Defaults to 5. SetEditControlInfo writes it as "MaxItems"; no other control type emits
		/// it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public Int32 SuggestMaxItems
		{
			get { return GetPropertyValue<Int32>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public Boolean EmptyItem
		{
			get { return GetPropertyValue<Boolean>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on the parent node; see the EmptyItemText case in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public String EmptyItemText
		{
			get { return GetPropertyValue<String>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public String ControlTitle
		{
			get { return GetPropertyValue<String>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// IsValid rejects a null or empty value only when ControlType is CheckBox.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public String CheckedValue
		{
			get { return GetPropertyValue<String>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public String UncheckValue
		{
			get { return GetPropertyValue<String>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Written as the integer "ControlDirection", so the enum's numeric values are what reach
		/// the output.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Written as "ControlValues" after conversion to text by the type's TypeDescriptor
		/// converter.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}

		#endregion
		#endregion
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Every handled name returns true, but the value may still be null, meaning no default
		/// could be found. DataProvider is read from the supplied property bag rather than from
		/// this node, so a provider reference not yet committed is already honoured. Any unhandled
		/// name throws.
		/// </summary>
		public bool GetDefaultValue(String propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			VariableNode pDefinitionNode;
			eDBType dbType;

			switch (propertyName)
			{
				case "EmptyItemText":
					// The text key depends only on the parent. Under a FilterNode the default is
					// "GX_AllItems"; under any other parent it is "GX_EmptyItemText".
					if (this.Parent as FilterNode != null)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					break;

				case "ItemValues":
					{
						if (this.Parent as VariableNode != null)
						{
							pDefinitionNode = this.Parent as VariableNode;

							// Only a variable based on an attribute yields a default, built from
							// that attribute's key. Variables based on anything else, or on
							// nothing, get null.
							if (pDefinitionNode.BasedOn != null &&
							   pDefinitionNode.BasedOn.BasedOn == BasedOnType.Attribute)
							{
								value = new BasedOnReference((EntityKey)pDefinitionNode.BasedOn.ObjKey);
							}
							else
							{
								value = null;
							}
						}
						else
						{
							value = null;
						}

						break;
					}

				case "DataProviderItemValues":
					{
						// If the reference is missing or does not resolve to a DataProvider, the
						// value stays null and no structure is read.
						dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						pDefinitionNode = this.Parent as VariableNode;

						// The condition passes for a non-variable parent, such as an attribute
						// node, or for a variable that has a BasedOn. GetDataType throws if the
						// parent is neither an attribute nor a variable node.
						if (dataProvider != null && (pDefinitionNode == null || pDefinitionNode.BasedOn != null))
						{
							// The parent's data type picks the item. For example, if the parent
							// attribute is CHARACTER, the result is the name of the first
							// CHARACTER leaf in the output structure. If no leaf has that type,
							// the result is null.
							dbType = GetDataType((BaseDesignerNode)this.Parent);
							value = GetFirstSDTItemByType(dataProvider, dbType);
						}
						break;
					}
				case "DataProviderItemDescriptions":
					{
						dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;

						if (dataProvider != null)
						{
							value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
						}
						break;
					}
				default:
					{
						// Reached by any property whose default resolver attribute names a
						// property this switch does not handle.
						throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}

			return true;
		}

		#endregion
		#region INodeIsVisibileProperty Members

		/// <summary>
		/// Returns whether the named setting should be shown, judged only from the values in
		/// propertyBag. Names not listed here throw.
		/// </summary>
		public bool IsVisibleProperty(String propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			DataSourceFrom_Enum dataSource;
			ControlType_Enum controlType;

			switch (propertyName)
			{
				case "Conditions":
				case "InstantiatedAttributes":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// For example, DynamicComboBox shows these settings. An Edit with Suggest
						// NotSupported and InputType Descriptions shows them too. A CheckBox never
						// does.
						return controlType == ControlType_Enum.DynamicComboBox ||
							(controlType == ControlType_Enum.Edit &&
							 (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSupported ||
							  propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions));
					}
				case "Values":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
					}
				case "ControlTitle":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
					}
				case "EmptyItem":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
					}
				case "EmptyItemText":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// Both conditions must hold. An EmptyItemText on a ComboBox stays hidden
						// while EmptyItem is false.
						return propertyBag.GetPropertyValue<Boolean>("EmptyItem") &&
							(controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
					}
				case "CheckedValue":
				case "UncheckValue":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.CheckBox;
					}
				case "RadioDirection":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.RadioButton;
					}
				case "ItemValues":
					{
						dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
                        controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// Shown for an Edit with suggest or description input, or for a
						// DynamicComboBox fed from attributes. A DynamicComboBox with
						// DataSourceFrom DataProvider hides it and shows the data provider
						// settings from the last case instead.
						return (
							(
							 	controlType == ControlType_Enum.Edit &&
							  	(propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSupported ||
							  	 propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
						    ) ||
						    (
							    controlType == ControlType_Enum.DynamicComboBox && 
							    dataSource != DataSourceFrom_Enum.DataProvider
							));
					}
				case "ItemDescriptions":
					{
						dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// Unlike ItemValues, an Edit shows this only for InputType Descriptions;
						// Suggest alone is not enough.
						return (
							(
								controlType == ControlType_Enum.Edit &&
								propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions
							) ||
							(
								controlType == ControlType_Enum.DynamicComboBox &&
								dataSource != DataSourceFrom_Enum.DataProvider
							));
					}
				case "SortDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// A DynamicComboBox shows the sort setting whatever its Suggest value. An
						// Edit shows it only when suggest is on.
						return controlType == ControlType_Enum.DynamicComboBox ||
							(controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSupported);
					}
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSupported;
					}
				case "Suggest":
				case "InputType":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.Edit;
					}
				case "DataSourceFrom":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return controlType == ControlType_Enum.DynamicComboBox;
					}
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						dataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						// This is the exact complement of the DynamicComboBox branch for
						// ItemValues and ItemDescriptions, so only one of the two item-source
						// groups is visible at a time.
						return controlType == ControlType_Enum.DynamicComboBox && dataSource == DataSourceFrom_Enum.DataProvider;
					}
				default:
					{
						throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}

		}

		#endregion
		#region INodeValidProperty Members

		/// <summary>
		/// A null value fails only where the matching visibility rule would show the setting; every
		/// other combination passes. Names not listed here throw.
		/// </summary>
		public bool IsValid(String propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			DataSourceFrom_Enum pDataSource;
			ControlType_Enum controlType;

			switch (propertyName)
			{
				case "ItemDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						pDataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						// An Edit whose InputType is not Descriptions falls through to the final
						// return true, so a null ItemDescriptions is accepted in that case.
						if (controlType == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
								return value != null;
						}
						else if (controlType == ControlType_Enum.DynamicComboBox && pDataSource != DataSourceFrom_Enum.DataProvider)
						{
							return value != null;
						}
						return true;
					}
				case "ItemValues":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						pDataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (controlType == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NotSupported ||
								propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
								return value != null;
						}
						else if (controlType == ControlType_Enum.DynamicComboBox && pDataSource != DataSourceFrom_Enum.DataProvider)
						{
							return value != null;
						}
						return true;
					}
				case "DataProviderItemValues":
					{
						pDataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						// A null name, or a source other than DataProvider, is accepted without
						// looking anything up.
						if (pDataSource == DataSourceFrom_Enum.DataProvider && value != null)
						{
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
						}
						return true;
					}
				case "DataProviderItemDescriptions":
					{
						pDataSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (pDataSource == DataSourceFrom_Enum.DataProvider && value != null)
						{
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
						}
						return true;
					}
				case "CheckedValue":
				case "UncheckValue":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// For example, a CheckBox with "" or null fails, while a ComboBox passes
						// with any value.
						return (controlType != ControlType_Enum.CheckBox || !String.IsNullOrEmpty(value as string));
					}
				default:
					{
						throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
					}
			}
		}

		#endregion
		#region Metodos Privados

		/// <summary>
		/// Finds the item by the text of value in the root of the provider's OutputSDT. A null
		/// provider counts as a match, so validation passes when no provider can be resolved.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			return (((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString())) != null;
		}

		/// <summary>
		/// Returns null for a null reference, and also when the referenced object is not a
		/// DataProvider, because the cast uses as.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return (objectReference.GetKBObject(this.FormDesignerPart.Model)) as DataProvider;
		}

		/// <summary>
		/// Walks the items returned by the output structure's root in order and returns the name of
		/// the first leaf whose type equals the requested type. Items that are not leaves are
		/// skipped, and the result is null when nothing matches.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>())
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

		/// <summary>
		/// Gives the data type of an attribute node's attribute, or of a variable node's BasedOn
		/// typed object. GetDefaultValue passes the parent node here, and any other node type
		/// throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node as AttributeNode != null)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node as VariableNode != null)
			{
				return (((node as VariableNode).BasedOn).GetTypedObject(this.FormDesignerPart.Model)).Type;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}

		#endregion
		#region Internal Methods
		
		/// <summary>
		/// Each key is added with Dictionary.Add, which throws on a duplicate key, so the caller
		/// must pass a dictionary that holds none of the keys written here. ControlType is always
		/// added first, as the string from GetControlTypeValue.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(this.ControlType));

			// Each case calls exactly one writer. An unlisted ControlType leaves only the
			// ControlType entry.
			switch (this.ControlType)
			{
				case ControlType_Enum.Edit:
					{
						SetEditControlInfo(ref properties);
						break;
					}
				case ControlType_Enum.CheckBox:
					{
						SetCheckBoxControlInfo(ref properties);
						break;
					}
				case ControlType_Enum.ComboBox:
					{
						SetComboBoxControlInfo(ref properties);
						break;
					}
				case ControlType_Enum.DynamicComboBox:
					{
						SetDynamicComboBoxControlInfo(ref properties);
						break;
					}
				case ControlType_Enum.RadioButton:
					{
						SetRadioButtonControlInfo(ref properties);
						break;
					}
				default:
					break;
			}
		}

		/// <summary>
		/// Maps each control type to the text written under "ControlType". An unlisted value gives
		/// null.
		/// </summary>
		private String GetControlTypeValue(ControlType_Enum controlType_Enum)
		{
			switch (controlType_Enum)
			{
				case ControlType_Enum.CheckBox:
					{
						return "Check Box";
					}
				case ControlType_Enum.ComboBox:
					{
						return "Combo Box";
					}
				case ControlType_Enum.DynamicComboBox:
					{
						return "Dynamic Combo Box";
					}
				case ControlType_Enum.Edit:
					{
						return "Edit";
					}
				case ControlType_Enum.RadioButton:
					{
						return "Radio Button";
					}
				default:
					return null;
			}
		}

		/// <summary>
		/// Writes both item sources, attribute-based and data-provider-based, whenever their values
		/// are non-null, whatever DataSourceFrom is. EmptyItemText is always written here, even
		/// when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (Int32)this.InputType);

			// Only the two listed sources produce a "DataSourceFrom" entry; any other value adds
			// nothing.
			switch (this.DataSourceFrom)
			{
				case DataSourceFrom_Enum.Attributes:
					{
						properties.Add("DataSourceFrom", "Attributes");
						break;
					}
				case DataSourceFrom_Enum.DataProvider:
					{
						properties.Add("DataSourceFrom", "DataProvider");
						break;
					}
				default:
					break;
			}

			if (this.DataProvider != null)
			{
				// The output holds the provider's name, looked up in the model by its entity key,
				// not the reference itself.
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);
			}

			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}

			if (this.ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemValues.ObjKey).Name);
			}

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemDescriptions.ObjKey).Name);
			}

			if (this.DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			}
			if (this.DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			}

			if (this.Conditions != null)
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			// FilterOperator is written as its integer value, so the enum's numeric values are
			// what reach the output.
			properties.Add("FilterOperator", (Int32)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);

			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// ControlTitle is written only when it is non-null. EmptyItemText is written only when
		/// EmptyItem is true.
		/// </summary>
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

		/// <summary>
		/// The checked and unchecked values are written even when null. IsValid is what requires
		/// them to be non-empty for a CheckBox.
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

		/// <summary>
		/// Writes the same entries as the ComboBox writer, plus the numeric "ControlDirection".
		/// </summary>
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

			properties.Add("ControlDirection", (Int32)this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}
		/// <summary>
		/// Suggest and InputType are written as integers. The item names are written only when they
		/// are based on an attribute.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (Int32)this.Suggest);
			properties.Add("InputType", (Int32)this.InputType);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemValues.ObjKey).Name);
			}

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.ItemDescriptions.ObjKey).Name);
			}

			// Here Conditions is written only when its Data is not blank after Trim. The
			// DynamicComboBox writer emits any non-null Conditions, even a blank one.
			if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (Int32)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}
		#endregion
		/// <summary>
		/// Returns the type source of the parent: the object a variable is based on, or the
		/// attribute of an attribute node. It returns null when that reference is missing and
		/// throws for any other parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent as VariableNode != null)
			{
                if ((this.Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(this.FormDesignerPart.Model, (EntityKey)(this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                return null;
			}
			else if (this.Parent as AttributeNode != null)
			{
                if ((this.Parent as AttributeNode).Attribute != null)
                    return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model)) as ITypedObject;
				return null;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#region Tipos Enum
		/// <summary>
		/// ControlType is written as the text from GetControlTypeValue, not as a number. A new
		/// member needs a case there and in SetControlInfoProperties; otherwise only a null
		/// ControlType entry is emitted for it.
		/// </summary>
		public enum ControlType_Enum
		{
			ComboBox,
			Edit,
			CheckBox,
			RadioButton,
			DynamicComboBox
		}
		#endregion
	}
}
