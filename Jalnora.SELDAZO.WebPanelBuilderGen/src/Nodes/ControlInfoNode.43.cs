/*
 * Keeps the settings of one form field's input control in a property bag, and turns them into a
 * flat key/value dictionary for the field. The control kinds are edit, check box, static and
 * dynamic combo or list box, radio button and switch. The property grid asks IsVisibleProperty,
 * IsValid and GetDefaultValue by property name, as the resolver attributes on each property
 * direct, so every name listed there needs a case in the matching method. GetControlInfoProperties
 * picks one Set*ControlInfo method by ControlType. InternalValidateData checks that a
 * data-provider source points at real items of the provider's output SDT, and GetVariables yields
 * the matching form variable for dynamic controls inside an AdvancedFilters parent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef name "DataProviderSdtItem" must equal the name passed to the FormVariable
	/// built in GetVariables, since that variable is the only one the node yields.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.InsideOptionalParameter, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
	
		#region Properties
		/// <summary>
		/// ControlType drives the rest of the node: nearly every other property names it in its
		/// visible resolver, and GetControlInfoProperties dispatches on it.
		/// </summary>
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[DescriptionAttribute("")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			// Values are stored in the node's property bag under a string key equal to the
			// property name, and the resolvers read them back by that same string, so renaming a
			// property means changing its key everywhere.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than NoSuggest makes SuggestMaxItems,
		/// FilterOperator and CaseSensitive visible, and it is emitted as the integer
		/// "EditAutocomplete".
		/// </summary>
		[DefaultValue(ATT.Suggest_Enum.NoSuggest)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// For Edit controls, the Descriptions value makes ItemDescriptions visible and required,
		/// and it also sends InternalValidateData on to the data-provider checks.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}
		  
		/// <summary>
		/// Shown only for dynamic combo and list boxes. The DataProvider value hides the
		/// attribute-based item properties and shows DataProvider, Parameters and the DataProvider
		/// item field names in their place.
		/// </summary>
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}
		
		/// <summary>
		/// May be null. It is resolved against the form's model each time it is needed, both here
		/// and in the static helpers that read it from a property bag.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}
		 
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}
		
		/// <summary>
		/// Its default comes from GetDefaultValue, which copies the parent variable's based-on
		/// attribute. Only references based on an attribute are emitted, by that attribute's name.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}
		 
		/// <summary>
		/// Holds the name of an item at the root of the provider's output SDT. By default it is the
		/// first leaf item whose type matches the parent field's data type.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// By default it is the first CHARACTER leaf item of the provider's output SDT.
		/// InternalValidateData rejects any item that is not of a character type.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}
		
		/// <summary>
		/// Emitted as "MaxItems", and only for Edit controls.
		/// </summary>
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}
		 
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}
		 
		/// <summary>
		/// Combo box, list box and radio button add this only when EmptyItem is true. The dynamic
		/// variants always add it.
		/// </summary>
		[DefaultValue("GX_EmptyItemText")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[NodePropertyDefinition]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Unlike CheckedValue, this is not emitted under its own key; SetSwitchControlInfo wraps
		/// it inside the "WebUserControlProperties" block.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}
		
		/// <summary>
		/// IsValid requires a non-empty string here when the control is a check box. For other
		/// control types any value passes.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}
		 
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}
		 
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}
		 
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}
		 
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}
		 
		/// <summary>
		/// Emitted as the string produced by its TypeDescriptor converter, for combo box, list box
		/// and radio button only.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion
		/// <summary>
		/// Writes into a caller-owned dictionary with Add, so the dictionary must not already hold
		/// any key the chosen method writes; a duplicate key throws ArgumentException.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			// A ControlType value with no case here leaves the dictionary unchanged.
			switch (ControlType)
			{
				case LanviRaControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicComboBox:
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
		/// This is the only method that stores "ControlType" as the string "Switch"; the others
		/// store the enum's integer value.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder propertiesString = null;
			properties.Add("ControlType", "Switch");
			// The Properties block is built only when at least one value is set. For example, with
			// only SwitchCheckedValue set, the entry is "<Properties>" plus the helper's fragment
			// for CheckedValue plus "</Properties>"; with neither set, no entry is written.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				propertiesString = new StringBuilder();
				propertiesString.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					propertiesString.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					propertiesString.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}
				propertiesString.Append("</Properties>");
				properties.Add("WebUserControlProperties", propertiesString.ToString());
			}
		}

		/// <summary>
		/// Emits the same keys as SetComboBoxControlInfo. ControlValues is added only when Values
		/// is non-null.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			if (Values != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", converter.ConvertToString(Values));
			}
		}

		/// <summary>
		/// Emits every attribute-based and data-provider key whose value is set, whichever
		/// DataSourceFrom is chosen, so the consumer has to use DataSourceFrom to decide which
		/// group applies.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			// DataSourceFrom is stored as a string name, not an integer. A value other than these
			// two adds no key.
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (this.DataProvider != null)
			{
				properties.Add("DataProvider", this.DataProvider);
			}
			if (this.Parameters != null)
			{	 
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				// Only the attribute's key is stored, so its name is looked up in the form's model
				// at emit time.
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}
			// Blank or whitespace-only conditions are skipped, but the stored text itself is not
			// trimmed.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			// Only null is skipped here; an empty string is still emitted.
			if (this.DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			}
			if (this.DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			}
			// These keys are added unconditionally, including EmptyItemText even when EmptyItem is
			// false.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Writes the same keys as the dynamic list box, except that it adds no CaseSensitive key
		/// and adds ControlWhere whenever Conditions is non-null, even if its text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (this.DataProvider != null)
			{
				properties.Add("DataProvider", this.DataProvider);
			}
			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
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
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Identical in output to the list box. EmptyItemText appears only when EmptyItem is true.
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
				TypeConverter converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", converter.ConvertToString(Values));
			}
		}

		/// <summary>
		/// ControlTitle is skipped when null. The check and uncheck values are always added, even
		/// when null.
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
		/// The direction is stored as an integer, whatever control type holds it.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", converter.ConvertToString(Values));
			}
			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// All suggest-related keys are emitted even when Suggest is NoSuggest. Only ItemValues and
		/// ItemDescriptions based on an attribute, and non-blank Conditions, are filtered.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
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
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Decides visibility from the values in propertyBag, which the grid passes in, rather than
		/// from the node. The Conditions and InstantiatedAttributes case is the exception, since it
		/// reads DataSourceFrom, Suggest and InputType from the node itself.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSource;
			switch (propertyName)
			{
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					// Compares the bag value as ATT.ControlType_Enum, while Switch below is read
					// as LanviRaControlType_Enum. Both read the same "ControlType" entry.
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;

				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit &&
							propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest;

				// Example: for a DynamicComboBox this is true whatever Suggest holds. For an Edit
				// with NoSuggest it is false, and for an Edit with any suggest mode it is true.
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return true;
					}
					return controlType == ATT.ControlType_Enum.Edit &&
							propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest;

				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox ||
						controlType == ATT.ControlType_Enum.DynamicListBox ||
						controlType == ATT.ControlType_Enum.ComboBox ||
						controlType == ATT.ControlType_Enum.ListBox ||
						controlType == ATT.ControlType_Enum.RadioButton;

				// EmptyItem is checked first. For example, a ComboBox with EmptyItem false hides
				// the text, and the same ComboBox with EmptyItem true shows it.
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
					{
						return false;
					}
					return controlType == ATT.ControlType_Enum.DynamicComboBox ||
						controlType == ATT.ControlType_Enum.DynamicListBox ||
						controlType == ATT.ControlType_Enum.ComboBox ||
						controlType == ATT.ControlType_Enum.ListBox ||
						controlType == ATT.ControlType_Enum.RadioButton;

				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.ComboBox ||
						controlType == ATT.ControlType_Enum.ListBox ||
						controlType == ATT.ControlType_Enum.RadioButton;

				// Example: an Edit with Suggest set to NoSuggest but InputType set to Descriptions
				// still shows these, because either condition is enough.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes;
					}
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						return Suggest != ATT.Suggest_Enum.NoSuggest || InputType == ATT.InputType_Enum.Descriptions;
					}
					return false;

				// Example: a DynamicListBox with DataSourceFrom set to Attributes hides all four.
				// Switching it to DataProvider shows them, and an Edit control never shows them.
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
						dataSource == ATT.DataSourceFrom_Enum.DataProvider;

				// This is the mirror of the data-provider group: dynamic controls show it for any
				// source other than DataProvider.
				case "ItemDescriptions":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return dataSource != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				case "ItemValues":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return dataSource != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox ||
						    controlType == ATT.ControlType_Enum.DynamicListBox;
			}
			// Reached only when a property's visible resolver names a property with no case above.
			// The error message carries the property name and the node path.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		
		/// <summary>
		/// Returns true for every combination in which the property is not required, so hidden or
		/// irrelevant properties never block. Names without a case throw, as IsVisibleProperty
		/// does.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
	    {
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSource;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType != ATT.ControlType_Enum.CheckBox)
					{
						return true;
					}
					// A value that is not a string becomes null through "as", so it counts as
					// empty and fails.
					return !string.IsNullOrEmpty(value as string);

				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						// Example: for an Edit with NoSuggest and InputType Descriptions, a null
						// value fails. For an Edit with NoSuggest and a different InputType, null
						// passes.
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						// Example: a DynamicComboBox fed from a data provider accepts null,
						// because the DataProvider item fields replace this one. With the
						// Attributes source, null fails.
						return dataSource == ATT.DataSourceFrom_Enum.DataProvider || value != null;
					}
					return true;

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return dataSource == ATT.DataSourceFrom_Enum.DataProvider || value != null;
					}
					return true;

				case "DataProviderItemValues":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A null or unset item name passes here. The empty check is done by
					// InternalValidateData, which reports a specific message for it.
					if (dataSource != ATT.DataSourceFrom_Enum.DataProvider || value == null)
					{
						return true;
					}
					// The provider is read from the bag, so the check runs against the provider
					// being edited. An unset or non-provider reference yields null, which
					// SDTDataProviderContainsItem accepts.
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
					dataSource = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSource != ATT.DataSourceFrom_Enum.DataProvider || value == null)
					{
						return true;
					}
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Collects errors into output. The switch check only sets isValid to false, so later
		/// checks still run, while the data-provider failures further down return at once.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			Genexus.Common.Objects.DataProvider dataProvider = null;
			SDT dpOutputSDT = null;
			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// Switch is accepted only when the root form's generator is RichWebDesign.
				WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator != WebFormGenerators_Enum.RichWebDesign)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error,
						new FormDesignerPosition(this)));
					isValid = false;
				}
			}
			// Only dynamic combo and list boxes, and Edit controls with InputType Descriptions, go
			// on to the data-provider checks. For example, a CheckBox returns here with whatever
			// the switch check left.
			if (ControlType != LanviRaControlType_Enum.DynamicComboBox && ControlType != LanviRaControlType_Enum.DynamicListBox)
			{
				if (ControlType != LanviRaControlType_Enum.Edit || InputType != ATT.InputType_Enum.Descriptions)
				{
					return isValid;
				}
			}
			if (DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
			{
				return isValid;
			}

			if (DataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}

			// Both lookups go through the form's model. The output SDT is found through the
			// provider's "OutputSDT" reference.
			dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
			dpOutputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

			if (dpOutputSDT == null)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error,
				new FormDesignerPosition(this)));
				return false;
			}

			string dpItemValue = DataProviderItemValues;
			if (string.IsNullOrEmpty(dpItemValue))
			{
				output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
					new FormDesignerPosition(this)));
				isValid = false;
			}
			else if (!(dpOutputSDT.SDTStructure.Root.Items.FirstOrDefault<IStructureItem>(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error,
					new FormDesignerPosition(this)));
				isValid = false;
			}

			string dpItemDescription = DataProviderItemDescriptions;
			// A missing description returns false at once, so the remaining description checks are
			// skipped, even though a failure in the item-values check above only set the flag.
			if (string.IsNullOrEmpty(dpItemDescription))
			{
				output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}

			SDTItem item = dpOutputSDT.SDTStructure.Root.Items.FirstOrDefault<IStructureItem>(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
			if (item == null)
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name),
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// Only CHARACTER, VARCHAR and LONGVARCHAR are accepted as description types.
			if (item.Type != eDBType.CHARACTER &&
				item.Type != eDBType.VARCHAR &&
				item.Type != eDBType.LONGVARCHAR)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemValue), MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}
			return isValid;
		}

		/// <summary>
		/// A null provider counts as containing the item, so the name is not checked until a
		/// provider is chosen. An output SDT that cannot be found makes the check fail.
		/// </summary>
		private bool SDTDataProviderContainsItem(Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			// The value is turned into a string and looked up with the root level's GetItem.
			return sdt != null && ((SDTLevel)sdt.SDTStructure.Root).GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// A null reference gives null. So does a reference that resolves to something other than a
		/// data provider, because of the "as" cast.
		/// </summary>
		private Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
	    {
		    if (objectReference == null)
            {
		        return null;
		    }
            return objectReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
	    }

		/// <summary>
		/// The type comes from the parent node: a variable's based-on object or an attribute. A
		/// parent with no type source gives null, and any other kind of parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode var = this.Parent as VariableNode;
				if (var.BasedOn == null)
				{
					return null;
				}
				return KBObject.Get(this.FormDesignerPart.Model, var.BasedOn.ObjKey) as ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				AttributeNode attNode = this.Parent as AttributeNode;
				if (attNode.Attribute == null)
				{
					return null;
				}
				return attNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
			}
			throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

	    /// <summary>
	    /// Returns true for every name it handles; a null value in that case means there is no
	    /// default. Names it does not handle throw.
	    /// </summary>
	    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
	    {
		    Genexus.Common.Objects.DataProvider dataProvider = null;
		    VariableNode var = null;
		    switch (propertyName)
            {
                case "ItemValues":
	                if (this.Parent is VariableNode)
	                {
		                var = this.Parent as VariableNode;
		                // Example: under a variable based on an attribute, the default points at
		                // that attribute's key. Under a variable with no attribute base, or under
		                // a non-variable parent, it is null.
		                if (!var.IsBasedOnAttribute())
		                {
			                value = null;
		                }
		                else
		                {
			                value = new BasedOnReference(var.BasedOn.ObjKey);
		                }
	                }
	                else
	                {
		                value = null;
	                }
	                return true;
                case "DataProviderItemValues":
                    dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
	                value = null;
	                if (dataProvider == null)
	                {
	                    break;
	                }
	                // The parent's data type picks the item. For example, a numeric field gets the
	                // first numeric leaf item of the provider's output SDT, or null when there is
	                // none.
	                value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
	                break;
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
	                value = null;
	                if (dataProvider == null)
	                {
	                    break;
	                }
	                value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
	                break;
			    default:
				    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
           
            return true;
        }

		/// <summary>
		/// Walks the SDTItems that the output SDT's root yields, in order, and skips those that are
		/// not leaf items. It returns the name of the first item whose type is exactly type, or
		/// null if none matches or the SDT cannot be resolved.
		/// </summary>
		private object GetFirstSDTItemByType(Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			if (sdt == null)
			{
				return null;
			}
			foreach (var item in sdt.SDTStructure.Root.GetItems<SDTItem>())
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
	    /// An attribute parent gives that attribute's type. A variable with no based-on object
	    /// falls back to NUMERIC, and any other node type throws.
	    /// </summary>
	    private eDBType GetDataType(BaseDesignerNode node)
	    {
		    if (node is AttributeNode)
		    {
			    return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
		    }
		    else if (node is VariableNode)
		    {
			    VariableNode var = node as VariableNode;
			    if (var.BasedOn != null)
			    {
				    return var.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			    }
			    else
			    {
				    return eDBType.NUMERIC;
			    }
		    }
		    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
	    }
	
		/// <summary>
		/// This is an iterator. It yields nothing unless the control is a dynamic combo or list box
		/// inside an AdvancedFilters ancestor and is fed from a data provider, and the first two
		/// checks run before any model lookup.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
		{
			if (ControlType != LanviRaControlType_Enum.DynamicComboBox && ControlType != LanviRaControlType_Enum.DynamicListBox)
			{
				yield break;
			}
			AdvancedFilters filters = this.GetParent<AdvancedFilters>();
			if (filters == null)
			{
				yield break;
			}
			if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
			{
				yield break;
			}
			KBModel model = this.FormDesignerPart.Model;
			// The provider is resolved twice, once for its output SDT and once for its
			// OutputCollection flag.
			SDT dataProviderSDT = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			bool isCollection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
			Variable variable = new Variable(varPart);
			// When the provider outputs a collection, the variable is defined on the whole SDT.
			// Otherwise it is defined on the root level, through the level's CollectionItemName.
			if (isCollection)
			{
				CommonHelpers.DefineVariableOnSDT(variable, dataProviderSDT);
			}
			else
			{
				CommonHelpers.DefineVariableOnSDTLevel(variable, dataProviderSDT, ((SDTLevel)dataProviderSDT.SDTStructure.Root).CollectionItemName);
			}
			// The name given here ties this variable to the VariableDef attribute on the class.
			FormVariable dpv = new FormVariable(variable, "DataProviderSdtItem");
			yield return dpv;
		}

		/// <summary>
		/// Returns a fixed value that does not depend on any property of the node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
