/*
 * Holds the control settings (edit, check box, combo, dynamic combo, radio button) for the
 * attribute or variable node that is its parent, and turns them into a flat dictionary of output
 * keys. Each property is stored by name through GetPropertyValue/SetPropertyValue, and the
 * resolver attributes name the properties that each visibility, validity or default rule reads.
 * IsVisibleProperty, IsValid and GetDefaultValue answer those rules from a property bag, with
 * ControlType as the main switch. SetControlInfoProperties then writes the ControlType label and
 * hands off to one per-type writer. The data provider helpers resolve references through
 * FormDesignerPart.Model to the provider's output SDT and search its root items.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using CommonProperties = Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
                    

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
	
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), ImageProperties = "ControlType", InternalNameVisible=false)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty , INodeValidProperty, INodeGetDefaultValue, IGetTypedObject {

		/// <summary>
		/// Main switch for the node: every visibility rule reads it, and SetControlInfoProperties
		/// picks its per-type writer from it. The string key "ControlType" must match the names
		/// used in the resolver attributes and in the property bag lookups below.
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition]
		public ControlType_Enum ControlType {
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// When not None on an Edit, this makes ItemValues required and shows SortDescriptions,
		/// FilterOperator, CaseSensitive, SuggestMaxItems, Conditions and InstantiatedAttributes.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DefaultValue(CommonProperties.ATT.Suggest_Enum.None)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CommonProperties.ATT.Suggest_Enum Suggest {
			get { return GetPropertyValue<CommonProperties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}
	
		/// <summary>
		/// Visible only for Edit. The Descriptions value makes ItemDescriptions visible and
		/// required, and also shows ItemValues, Conditions and InstantiatedAttributes.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CommonProperties.ATT.InputType_Enum InputType {
			get { return GetPropertyValue<CommonProperties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows the DataProvider, Parameters and DataProviderItem* properties
		/// instead.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(CommonProperties.ATT.DataSourceFrom_Enum.Attributes)]
		public CommonProperties.ATT.DataSourceFrom_Enum DataSourceFrom {
			get { return GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Resolved by KBObjectReferenceToDataProvider. The provider's OutputSDT supplies the
		/// defaults for DataProviderItemValues and DataProviderItemDescriptions and the item names
		/// they are checked against.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider {
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Shown under the same rule as DataProvider. Only the dynamic combo writer outputs it,
		/// under the key DataProviderParameters.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters {
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// The default comes from a parent variable that is based on an attribute (see
		/// GetDefaultValue). A value is required for Edit with suggest or descriptions input, and
		/// for a dynamic combo fed from attributes.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues {
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// A value is required only for Edit with InputType Descriptions, or for a dynamic combo
		/// whose source is not DataProvider. Writers output it only when it is based on an
		/// attribute.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions {
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT. The default is the first
		/// leaf whose type matches the parent's data type, and IsValid rejects a name that the SDT
		/// root does not contain.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		public string DataProviderItemValues {
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Also an output SDT item name. Its default is the first VARCHAR leaf, so with leaves Code
		/// (numeric) and Name (VARCHAR) it would default to "Name".
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions {
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Shown for a dynamic combo, or for an Edit with suggest. Both the Edit and dynamic combo
		/// writers output it as ControlSortDescription.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions {
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Visible only for Edit with suggest, yet the dynamic combo writer also outputs its
		/// integer value.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public CommonProperties.ATT.FilterOperator_Enum FilterOperator {
			get { return GetPropertyValue<CommonProperties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive {
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written as MaxItems by the Edit writer only.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems {
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Shown for dynamic combo, combo and radio button. It also gates whether EmptyItemText is
		/// visible.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem {
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on the parent node, and the value is recomputed through the
		/// OnParentChange resolver.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[NodePropertyDefinition]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText {
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Visible for check box and radio button only, but the combo writer also outputs it when
		/// it is non-null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle {
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For check boxes IsValid requires a non-empty string here, and the same holds for
		/// UncheckValue.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue {
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue {
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(CommonProperties.SDTITEM.RadioDirection_Enum.Vertical)]
		public CommonProperties.ATT.RadioDirection_Enum RadioDirection {
			get { return GetPropertyValue<CommonProperties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Free condition text that writers output as ControlWhere. The Edit writer skips it when
		/// the text is blank.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions {
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}
	
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes {
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Used by combo and radio button. Writers serialise it with the TypeDescriptor converter
		/// for its type.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values {
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Returns true for every handled name; the value it produces may still be null. A name
		/// without a case throws SDPanelDesignerException, so each property carrying a
		/// default-value resolver must appear in this switch.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value){

			switch (propertyName){
				case "EmptyItemText":

					// Under a FilterNode the empty item stands for "all items", so it gets a
					// different default text than under other parents.
					if (this.Parent is FilterNode)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";

					break;

				case "DataProviderItemDescriptions":

					// Reads DataProvider from the supplied bag rather than from this node's own
					// property, so the default follows the values in that bag. With no resolvable
					// provider the default stays null.
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;

					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
										
					break;

				case "DataProviderItemValues":

					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					// A parent variable with no BasedOn is skipped, because GetDataType would
					// dereference BasedOn. Example: a parent attribute of numeric type selects the
					// first numeric leaf of the output SDT.
					if (dataProvider != null && !(this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null)) {
						eDBType type = GetDataType(this.Parent as BaseDesignerNode);
						value = GetFirstSDTItemByType(dataProvider, type);
					}
					
					break;

				case "ItemValues":

					// Only a variable based on an attribute yields a default, namely a reference
					// to that same attribute. Any other parent, or a variable based on something
					// other than an attribute, gets null.
					VariableNode variableNode = this.Parent as VariableNode;

					if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
					else
						value = null;

					break;

				default:
					// Reached for any property name that has no default rule in this switch.
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			}

			return true;

		} 

		/// <summary>
		/// Each case reads the current values from the bag, so visibility reflects unsaved edits. A
		/// name without a case throws instead of returning false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {

			ControlType_Enum controlType;
			CommonProperties.ATT.DataSourceFrom_Enum ds;

			switch (propertyName) {

				case "SortDescriptions":
					// Example: a DynamicComboBox shows it whatever Suggest is, while an Edit shows
					// it only when Suggest is not None.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
							|| (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
							&& propertyBag.GetPropertyValue<CommonProperties.ATT.Suggest_Enum>("Suggest") != CommonProperties.ATT.Suggest_Enum.None);

				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.CheckBox;

				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.CheckBox
							|| propertyBag.GetPropertyValue<ControlType_Enum>("ControlType")==ControlType_Enum.RadioButton;

				// For Edit, either suggest or descriptions input shows it. For a dynamic combo it
				// is hidden when the source is DataProvider, because the DataProviderItemValues
				// field takes its place.
				case "ItemValues":
					ds = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<CommonProperties.ATT.Suggest_Enum>("Suggest") != CommonProperties.ATT.Suggest_Enum.None ||
								propertyBag.GetPropertyValue<CommonProperties.ATT.InputType_Enum>("InputType") == CommonProperties.ATT.InputType_Enum.Descriptions;

					if (controlType == ControlType_Enum.DynamicComboBox)
						return ds != CommonProperties.ATT.DataSourceFrom_Enum.DataProvider;

					return false;

				// Unlike ItemValues, suggest alone does not show this on an Edit; only InputType
				// Descriptions does.
				case "ItemDescriptions":
					ds = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<CommonProperties.ATT.InputType_Enum>("InputType") == CommonProperties.ATT.InputType_Enum.Descriptions;

					if (controlType == ControlType_Enum.DynamicComboBox)
						return ds != CommonProperties.ATT.DataSourceFrom_Enum.DataProvider;

					return false;

				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					return controlType == ControlType_Enum.DynamicComboBox;

				// These four properties are shown together, and only when both conditions hold.
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					ds = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					return controlType == ControlType_Enum.DynamicComboBox && ds == CommonProperties.ATT.DataSourceFrom_Enum.DataProvider;
				
				// A dynamic combo shows these whatever its data source; an Edit shows them under
				// the same rule as ItemValues.
				case "InstantiatedAttributes":
				case "Conditions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;

					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<CommonProperties.ATT.Suggest_Enum>("Suggest") != CommonProperties.ATT.Suggest_Enum.None ||
								propertyBag.GetPropertyValue<CommonProperties.ATT.InputType_Enum>("InputType") == CommonProperties.ATT.InputType_Enum.Descriptions;

					return false;

				// These suggest tuning properties apply only to an Edit whose Suggest is not None.
				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
							propertyBag.GetPropertyValue<CommonProperties.ATT.Suggest_Enum>("Suggest") != CommonProperties.ATT.Suggest_Enum.None;

				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

				case "Suggest":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				
				case "CheckedValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				// EmptyItem is checked first, so the text is hidden whenever EmptyItem is false,
				// whatever the control type.
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;

					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}

		}

		/// <summary>
		/// Returns false only in the specific combinations below, and any other case is valid. A
		/// name without a case throws.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value) {

			ControlType_Enum controlType;
			CommonProperties.ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName) {

				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					switch (controlType) {

						// On an Edit, either suggest or descriptions input makes a null value
						// invalid. With neither set, any value is accepted, null included.
						case ControlType_Enum.Edit:
							if (propertyBag.GetPropertyValue<CommonProperties.ATT.Suggest_Enum>("Suggest") != CommonProperties.ATT.Suggest_Enum.None)
								return value != null;

							if (propertyBag.GetPropertyValue<CommonProperties.ATT.InputType_Enum>("InputType") == CommonProperties.ATT.InputType_Enum.Descriptions)
								return value != null;

							return true;

						case ControlType_Enum.DynamicComboBox:
							// A dynamic combo fed by a data provider accepts null here, because
							// the DataProviderItem* properties supply the values instead.
							return dataSourceFrom == CommonProperties.ATT.DataSourceFrom_Enum.DataProvider || value != null;

						default:
							return true;
					}

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					switch (controlType) {

						case ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<CommonProperties.ATT.InputType_Enum>("InputType") != CommonProperties.ATT.InputType_Enum.Descriptions || value != null;

						case ControlType_Enum.DynamicComboBox:
							return dataSourceFrom == CommonProperties.ATT.DataSourceFrom_Enum.DataProvider || value != null;

						default:
							return true;
					}

				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					// A null value, or a source other than DataProvider, passes. Otherwise the
					// value must name an item of the provider's output SDT.
					if (dataSourceFrom == CommonProperties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					
					return true;

				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<CommonProperties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (dataSourceFrom == CommonProperties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					
					return true;
					
				// The check applies only to check boxes. A value that is not a string becomes null
				// through the cast and is rejected.
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
						return true;

					return !String.IsNullOrEmpty(value as string);

				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		
		/// <summary>
		/// A missing data provider counts as valid, since there is nothing to check against.
		/// Otherwise the value's ToString() text is looked up among the output SDT root's items by
		/// name.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar) {
			if (dataProvider == null)
				return true;

			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null ;
		}

		/// <summary>
		/// A null reference gives null, and a reference to an object that is not a DataProvider
		/// also gives null through the "as" cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference) { 
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the output SDT root's items in order and returns the name of the first leaf whose
		/// type equals the requested type. Non-leaf items are skipped, and the result is null if no
		/// leaf matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type) {

			foreach (SDTItem attribute in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").
				GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>()) {

					if (!attribute.IsLeafItem)
						continue;

					if (attribute.Type != type)
						continue;

					return attribute.Name;
				}

				return null;
		}

		/// <summary>
		/// An attribute parent gives the attribute's own type, and a variable parent gives the type
		/// of whatever it is based on. Callers must guard against a variable with no BasedOn, and
		/// any other node type throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node) {
			
			if (node is AttributeNode) {
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			} else if (node is VariableNode) {
				return (node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			} else {
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}

		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so the caller's dictionary must not already
		/// hold any of the keys written here. A ControlType outside the five handled values adds
		/// only the ControlType key, with a null value.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string,object> properties) {

			properties.Add("ControlType", GetControlTypeValue(ControlType));

			switch (this.ControlType) {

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
		/// Maps the enum to the display label written under ControlType, for example
		/// DynamicComboBox gives "Dynamic Combo Box". Unknown values give null.
		/// </summary>
		private string GetControlTypeValue(ControlType_Enum controlType_Enum) {

			switch (controlType_Enum) {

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
		/// The dynamic combo writer outputs InputType as an integer even though InputType is
		/// visible only for Edit. DataSourceFrom is written as text only for the two known values.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties) {

			properties.Add("InputType", (int)this.InputType);

			if (this.DataSourceFrom == CommonProperties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == CommonProperties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider!=null)
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);

			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			// Unlike the Edit writer, this does not check BasedOn before resolving ItemValues by
			// its key.
			if (this.ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
							
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

			if (this.Conditions != null)
				properties.Add("ControlWhere",this.Conditions.Data);

			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);

			properties.Add("ControlSortDescription", this.SortDescriptions);

			// EmptyItemText is written here even when EmptyItem is false, whereas the combo and
			// radio writers write it only when EmptyItem is true.
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);

		}

		/// <summary>
		/// EmptyItemText is added only when EmptyItem is true, so it never appears without the
		/// empty item being enabled.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties) {

			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);

			if (this.Values != null) {
				// The converter turns the value list into a single string for ControlValues.
				TypeConverter converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues",converter.ConvertToString(this.Values));
			}

		}

		/// <summary>
		/// Both check values are written even when null. IsValid is what requires them to be
		/// non-empty.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties) {

			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("ControlCheckValue", this.CheckedValue);
			
			properties.Add("ControlUnCheckValue", this.UncheckValue);

		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties) {

			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			if (this.Values != null) {
				TypeConverter converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", converter.ConvertToString(this.Values));
			}

			// The direction is written as its integer enum value, like the other enum-valued keys.
			properties.Add("ControlDirection", (int)this.RadioDirection);

			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}

		private void SetEditControlInfo(ref Dictionary<string, object> properties) {

			// Suggest and InputType are always written as integers, even when they are None or the
			// default.
			properties.Add("EditAutocomplete", (int)this.Suggest);

			properties.Add("InputType", (int)this.InputType);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// Conditions that are only whitespace are left out, so for example "  " adds no
			// ControlWhere key.
			if (this.Conditions!=null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);

			if (this.InstantiatedAttributes!=null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);

			properties.Add("MaxItems", this.SuggestMaxItems);

			properties.Add("ControlSortDescription", this.SortDescriptions);

			properties.Add("CaseSensitive", this.CaseSensitive);

		}

		/// <summary>
		/// A variable parent gives the object its BasedOn key points to, and an attribute parent
		/// gives the attribute object. Either returns null when the reference is unset, and any
		/// other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject() {

			if (this.Parent is VariableNode) {
				if ((this.Parent as VariableNode).BasedOn == null)
					return null;
				return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
			} else if (this.Parent is AttributeNode) {
				if ((this.Parent as AttributeNode).Attribute == null)
					return null;
				return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
			}
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
	
		///<summary>
		///By default nodes return the same help topic that the IDE returns by pressing F1
		///over the property tab of this node. By implementing this method you can
		///customize the help topic to return
		///</summary>
		public override int GetHelpPageId() {

			// This is a fixed topic id, and it does not depend on ControlType.
			return 20028;

		}
	}
}
