/*
 * Models a form control bound to a variable or attribute in a web panel designer: a node that
 * keeps its settings in a property bag and exposes them as typed properties. The designer asks
 * IsVisibleProperty, IsValid and GetDefaultValue about single property names, and their answers
 * depend on ControlType, Suggest, InputType and DataSourceFrom. GetControlInfoProperties flattens
 * the settings of the chosen control type into a name/value dictionary. InternalValidateData
 * checks the data provider settings and reports an error for each problem it finds. GetVariables
 * may add a hidden variable typed on a data provider's output SDT, and GetTypedObject and
 * GetDataType take type information from the parent variable or attribute node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each property below that carries a visible, valid or default resolver attribute has a
	/// matching case in IsVisibleProperty, IsValid or GetDefaultValue. Those methods throw for
	/// names they do not handle, so a new tagged property also needs a case there.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Hidden, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Drives nearly every other setting. GetControlInfoProperties picks its writer from this
		/// value, and the resolvers read it back from the bag as ControlType_Enum, except in the
		/// Switch cases.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ControlType_Enum.Edit)]
		[Category("Control Info")] 
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			// Each value is stored in the node's property bag under a key equal to the property
			// name. The resolvers read the same keys from the bag they are given, so renaming a
			// property means changing these strings and the switch cases together.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Read only by the Input writer, which emits it as the integer EditAutocomplete. Any value
		/// other than DoNotUse makes FilterOperator, CaseSensitive, SuggestMaxItems and
		/// SortDescriptions visible for Edit, and makes ItemValues required.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Suggest_Enum.DoNotUse)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")] 
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public InputType_Enum InputType
		{
			get { return GetPropertyValue<InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicCombo and DynamicListBox. DataProvider switches the visible item
		/// source from ItemValues, ItemDescriptions, Conditions and InstantiatedAttributes to
		/// DataProvider, Parameters and the two DataProviderItem names.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Refers to a KB object by key. The writers emit that object's Name only when BasedOn is
		/// Attribute, and GetDefaultValue copies the key from a parent variable that is based on an
		/// attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the data provider's output SDT, not a reference. The
		/// default is the first leaf item whose type equals the parent's data type.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Same as DataProviderItemValues, but InternalValidateData requires a CHARACTER, VARCHAR
		/// or LONGVARCHAR item. The default picks only the first VARCHAR leaf, so an SDT whose only
		/// text item is CHARACTER yields no default.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Emitted as MaxItems, and only by the Input writer.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// The ComboBox, ListBox and RadioButton writers add EmptyItemText only when this is true.
		/// The two dynamic writers add EmptyItemText whatever this value is.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Not sent as plain entries. SetSwitchControlInfo wraps both values in a Properties
		/// fragment stored under WebUserControlProperties.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// IsValid requires a non-empty value only when ControlType is CheckBox; for any other type
		/// every value passes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Its Data text becomes ControlWhere. The Input and DynamicListBox writers skip blank or
		/// whitespace-only text, while the DynamicComboBox writer adds it whenever Conditions is
		/// not null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Fixed item list for ComboBox, ListBox and RadioButton. The writers store the string
		/// produced by the value's TypeDescriptor converter rather than the object itself.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Adds entries with Dictionary.Add, so the caller must pass a dictionary that holds none
		/// of the keys written for this control type, or an ArgumentException is thrown. A
		/// ControlType outside the eight handled values leaves the dictionary unchanged. Example: a
		/// CheckBox with a null ControlTitle adds exactly ControlType, ControlCheckValue,
		/// ControlUnCheckValue and NotifyContextChange.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
			{
				case LanviRaControlType_Enum.Input:
					SetEditControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicCombo:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicListBox:
					SetDynamicListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ListBox:
					SetListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.Switch:
					SetSwitchControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Unlike the other writers, this stores ControlType as the text Switch rather than an
		/// integer. Example: a checked value Y with an empty unchecked value gives a Properties
		/// fragment holding only the CheckedValue part. When both values are empty, no
		/// WebUserControlProperties entry is added.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder userControlPropertiesStringBuilder = new StringBuilder();
				userControlPropertiesStringBuilder.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					userControlPropertiesStringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					userControlPropertiesStringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}
				userControlPropertiesStringBuilder.Append("</Properties>");

				properties.Add("WebUserControlProperties", userControlPropertiesStringBuilder.ToString());
			}
		}

		/// <summary>
		/// AddEmptyItem and NotifyContextChange are always written; EmptyItemText only when
		/// EmptyItem is true, and ControlValues only when Values is not null.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// The DataProvider reference, the Parameters data and both DP item names are added
		/// whenever they are set, even when DataSourceFrom is Attributes. Compared with the dynamic
		/// combo writer, this one also writes CaseSensitive and skips blank Conditions.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			// DataSourceFrom is written as text, and only for its Attributes and DataProvider
			// values; any other value adds no DataSourceFrom entry.
			if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", (Parameters).Data);
			}

			// Only attribute-based references are written. The key is looked up in the form's
			// model, and the found object's Name is stored.
			if ((ItemValues != null) && (ItemValues.BasedOn == BasedOnType.Attribute))
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if ((ItemDescriptions != null) && (ItemDescriptions.BasedOn == BasedOnType.Attribute))
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if (Conditions != null && !string.IsNullOrEmpty((Conditions).Data.Trim()))
			{
				properties.Add("ControlWhere", (Conditions).Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", (InstantiatedAttributes).Data);
			}

			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}

			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			// These trailing entries are written on every call, whatever the data source, so they
			// are always present for a dynamic list box.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes the same entries as the dynamic list box writer, except CaseSensitive.
		/// ControlWhere is added for any non-null Conditions, including one with empty text.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", (Parameters).Data);
			}

			if ((ItemValues != null) && (ItemValues.BasedOn == BasedOnType.Attribute))
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if ((ItemDescriptions != null) && (ItemDescriptions.BasedOn == BasedOnType.Attribute))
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
				properties.Add("ControlWhere", (Conditions).Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", (InstantiatedAttributes).Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Same entries as the list box writer. The integer ControlType is what separates the two.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// ControlTitle is skipped when null, but an empty string is still written. The check
		/// values are written even when empty, because only IsValid enforces them.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}

			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// RadioDirection is written as its integer value under ControlDirection. EmptyItemText
		/// follows the same EmptyItem rule as the static list writers.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}

			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// FilterOperator, MaxItems, ControlSortDescription and CaseSensitive are written on every
		/// call, even when Suggest is DoNotUse. ItemValues and ItemDescriptions are written only
		/// when they are attribute-based.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (Conditions != null && !string.IsNullOrEmpty((Conditions).Data.Trim()))
				properties.Add("ControlWhere", (Conditions).Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", (InstantiatedAttributes).Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Answers from the bag passed in rather than from the node's stored values, except in the
		/// Conditions case. Example: ItemValues with ControlType Edit, Suggest DoNotUse and
		/// InputType Descriptions returns true, while DynamicCombo with DataSourceFrom DataProvider
		/// returns false. Names without a case throw WebPanelDesignerException, with the property
		/// name and this node's Path in the message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

				case "ItemValues":
					{
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						if (type == ControlType_Enum.Edit)
							return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.DoNotUse) || (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);

						if (type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox)
							return dataSourceFrom != DataSourceFrom_Enum.DataProvider;

						return false;
					}

				case "ItemDescriptions":
					{
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						if (type == ControlType_Enum.Edit)
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;

						if (type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox)
							return dataSourceFrom != DataSourceFrom_Enum.DataProvider;

						return false;
					}

				// These four settings appear together, only for the two dynamic types and only
				// when the source is DataProvider.
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					{
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						return (type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox) && (dataSourceFrom == DataSourceFrom_Enum.DataProvider);
					}

				case "Conditions":
				case "InstantiatedAttributes":
					{
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						// Only ControlType comes from the bag here. DataSourceFrom, Suggest and
						// InputType are read from the node's own properties.
						if ((type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox) && DataSourceFrom == DataSourceFrom_Enum.Attributes)
							return true;

						if (type != ControlType_Enum.Edit)
							return false;

						return (Suggest != Suggest_Enum.DoNotUse) || (InputType == InputType_Enum.Descriptions);
					}

				case "EmptyItem":
					{
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox || type == ControlType_Enum.ComboBox || type == ControlType_Enum.ListBox || type == ControlType_Enum.RadioButton;
					}

				// Hidden whenever EmptyItem is false, whatever the control type.
				case "EmptyItemText":
					{
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
							return false;

						return type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox || type == ControlType_Enum.ComboBox || type == ControlType_Enum.ListBox || type == ControlType_Enum.RadioButton;
					}

				case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				// Switch is checked against LanviRaControlType_Enum because it has no counterpart
				// in ControlType_Enum.
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "Values":
					{
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return type == ControlType_Enum.ComboBox || type == ControlType_Enum.ListBox || type == ControlType_Enum.RadioButton;
					}

				// Visible for both dynamic types whatever DataSourceFrom holds, and for Edit only
				// when Suggest is not DoNotUse.
				case "SortDescriptions":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicCombo) || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicListBox) || ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.DoNotUse));

				case "CaseSensitive":
				case "FilterOperator":
				case "SuggestMaxItems":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.DoNotUse);

				case "DataSourceFrom":
					{
						ControlType_Enum type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						return type == ControlType_Enum.DynamicCombo || type == ControlType_Enum.DynamicListBox;
					}
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns whether a candidate value is acceptable given the other settings in the bag.
		/// Settings that do not apply to the current control type always pass, and names without a
		/// case throw.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					{
						return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ? !string.IsNullOrEmpty(value as string) : true;
					}

				case "ItemValues":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						// For Edit with suggest on, a value is required. Without suggest, a value
						// is required only when InputType is Descriptions. Example: Suggest
						// DoNotUse with InputType other than Descriptions accepts null.
						if (controlType == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.DoNotUse)
								return value != null;

							if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
								return true;

							return value != null;
						}

						if (controlType == ControlType_Enum.DynamicCombo || controlType == ControlType_Enum.DynamicListBox)
						{
							if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
								return true;

							return value != null;
						}

						return true;
					}

				// Same pattern as ItemValues, but for Edit only InputType Descriptions makes the
				// value required; Suggest plays no part.
				case "ItemDescriptions":
					{
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (controlType == ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") != InputType_Enum.Descriptions)
								return true;

							return value != null;
						}

						if (controlType == ControlType_Enum.DynamicCombo || controlType == ControlType_Enum.DynamicListBox)
						{
							if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
								return true;

							return value != null;
						}

						return true;
					}

				// A null name passes here, because InternalValidateData reports the empty case. A
				// given name must be found by GetItem on the output SDT root; when the
				// DataProvider reference does not resolve, the check passes.
				case "DataProviderItemValues":
					{
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (dataSourceFrom != DataSourceFrom_Enum.DataProvider)
							return true;

						if (value == null)
							return true;

						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}

				case "DataProviderItemDescriptions":
					{
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (dataSourceFrom != DataSourceFrom_Enum.DataProvider)
							return true;

						if (value == null)
							return true;

						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					}
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Runs each check and keeps going after a failure, adding one OutputError per problem at
		/// this node's position. Returns false if any error was added.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// A Switch is rejected when the root form's generator is Sat.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Sat)
				{
					result = false;
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				}
			}
			// The data provider checks cover DynamicCombo, DynamicListBox and Input with InputType
			// Descriptions, and only when DataSourceFrom is DataProvider.
			if (this.ControlType == LanviRaControlType_Enum.DynamicCombo || this.ControlType == LanviRaControlType_Enum.DynamicListBox || (this.ControlType == LanviRaControlType_Enum.Input && this.InputType == InputType_Enum.Descriptions))
			{
				if (this.DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null || KBObjectReferenceToDataProvider(DataProvider) == null)
					{
						result = false;
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					}
					else
					{
						// Reached only after KBObjectReferenceToDataProvider returned a
						// DataProvider for the same reference, so dp is set here.
						DataProvider dp = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
						SDT sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;

						if (sdt == null)
						{
							result = false;
							output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						}
						else
						{
							// The values item is matched case-insensitively against Root.Items;
							// for example, an item named CustomerId satisfies customerid.
							string dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								result = false;
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
							}
							else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								result = false;
								output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							}

							// Checked independently of the values item, so both fields can report
							// errors in the same run.
							string dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								result = false;
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
							}
							else
							{
								SDTItem sdtItem = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (sdtItem == null)
								{
									result = false;
									output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								}
								else if (sdtItem.Type != Jalnora.Genexus.Common.eDBType.VARCHAR && sdtItem.Type != Jalnora.Genexus.Common.eDBType.CHARACTER && sdtItem.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
								{
									result = false;
									output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns true when no data provider is given, so an unresolved reference does not fail
		/// the field here. Returns false when the output SDT is missing or GetItem finds nothing
		/// for the value's string form.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			return outputSDT != null && outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null for a null reference, or for one whose object is not a DataProvider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Takes the type from the parent: a variable's based-on object or an attribute node's
		/// attribute, each looked up in the form's model. Returns null when the parent has no
		/// based-on or attribute, and throws for any other kind of parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if (((VariableNode)this.Parent).BasedOn != null)
				{
					return KBObject.Get(FormDesignerPart.Model, ((BasedOnReference)((VariableNode)this.Parent).BasedOn).ObjKey) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute != null)
				{
					AttributeNode dpa = this.Parent as AttributeNode;
					return dpa.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Every handled name returns true, and a null value means no default could be derived.
		/// Example: with output SDT leaves Id NUMERIC then Name VARCHAR and a NUMERIC parent
		/// attribute, DataProviderItemValues defaults to Id and DataProviderItemDescriptions to
		/// Name.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					{
						if (!(Parent is VariableNode))
						{
							value = null;
							return true;
						}

						VariableNode variableNode = Parent as VariableNode;

						if (variableNode.IsBasedOnAttribute())
						{
							// Builds a new BasedOnReference from the variable's key instead of
							// handing out the variable's own BasedOn object.
							value = new BasedOnReference(((BasedOnReference)variableNode.BasedOn).ObjKey);
							return true;
						}

						value = null;
						return true;
					}

				case "DataProviderItemValues":
					{
						DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

						value = null;

						if (dataProvider == null)
						{
							return true;
						}

						// GetDataType throws for a parent that is neither an attribute node nor a
						// variable node.
						Jalnora.Genexus.Common.eDBType dataType = GetDataType((BaseDesignerNode)Parent);
						value = GetFirstSDTItemByType(dataProvider, dataType);
						return true;
					}

				case "DataProviderItemDescriptions":
					{
						DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

						value = null;

						if (dataProvider == null)
						{
							return true;
						}

						value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
						return true;
					}
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns the name of the first leaf item, in GetItems order, whose type equals the
		/// requested type; non-leaf items are passed over.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			if (outputSDT == null)
				return null;
			foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem)
				{
					if (item.Type == type)
						return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// A variable with no BasedOn counts as NUMERIC, so its default item value becomes the
		/// first numeric leaf.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				AttributeNode aNode = node as AttributeNode;
				return (aNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode vNode = node as VariableNode;
				if (vNode.BasedOn == null)
					return Jalnora.Genexus.Common.eDBType.NUMERIC;
				else
					return ((BasedOnReference)vNode.BasedOn).GetTypedObject(FormDesignerPart.Model).Type;
			}
			throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Yields at most one variable, and only for a dynamic combo or list box that has an
		/// AdvancedFilters ancestor and uses DataProvider as its source. The DataProvider reference
		/// and its OutputSDT are used directly, so both must resolve, which InternalValidateData
		/// checks.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode cNode = this;

			if ((cNode.ControlType == LanviRaControlType_Enum.DynamicCombo || cNode.ControlType == LanviRaControlType_Enum.DynamicListBox) && cNode.GetParent<AdvancedFilters>() != null && cNode.DataSourceFrom == DataSourceFrom_Enum.DataProvider)
			{
				PropertiesObject dp = cNode.DataProvider.GetKBObject(cNode.FormDesignerPart.Model) as PropertiesObject;
				Jalnora.Genexus.Common.Objects.SDT sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(cNode.FormDesignerPart.Model) as SDT;
				bool outputCollection = dp.GetPropertyValue<bool>("OutputCollection");

				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				// When the provider outputs a collection, the variable takes the whole SDT type.
				// Otherwise it is defined on the SDT level named by the root's CollectionItemName.
				if (outputCollection)
				{
					CommonHelpers.DefineVariableOnSDT(variable, sdt);
				}
				else
				{
					string sdtName = sdt.SDTStructure.Root.CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdtName);
				}

				yield return new FormVariable(variable, "DataProviderSdtItem");
			}
		}

		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
