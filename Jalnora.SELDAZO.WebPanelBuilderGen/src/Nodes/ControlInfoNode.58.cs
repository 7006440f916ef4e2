/*
 * Holds the settings of a form control bound to an attribute or variable in a web form designer,
 * and turns them into a flat dictionary of generation properties. Each setting is stored in the
 * node's property bag through GetPropertyValue and SetPropertyValue. IsVisibleProperty, IsValid
 * and GetDefaultValue are looked up by property name, matching the names in the resolver
 * attributes. They decide what is shown, accepted and prefilled from the control type, suggest
 * mode, input type and data source. GetControlInfoProperties hands off to one writer per control
 * kind. InternalValidateData checks data-provider settings against the provider's output SDT, and
 * GetVariables yields a variable typed on that SDT.
 */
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
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.InternalOnly, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible=false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Chooses the kind of control. GetControlInfoProperties switches on it to pick which keys
		/// are written, and most visibility, validity and default rules below read it. Those rules
		/// read it from the property bag as ATT.ControlType_Enum, except the Switch rule, which
		/// uses this node's own enum type.
		/// </summary>
		[ NodePropertyDefinition]
		[DefaultValue( ATT.ControlType_Enum.Edit)]
		[Description("")]
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get
			{
				return GetPropertyValue<LanviRaControlType_Enum>("ControlType");
			}
			set
			{
				SetPropertyValue("ControlType", value);
			}
		}
		/// <summary>
		/// Suggest mode for Edit controls, written as the integer "EditAutocomplete". Any value
		/// other than None makes FilterOperator, SuggestMaxItems, CaseSensitive and
		/// SortDescriptions visible for an Edit.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ NodePropertyDefinition]
		[DefaultValue( ATT.Suggest_Enum.None)]
		public ATT.Suggest_Enum Suggest
		{
			get
			{
				return GetPropertyValue<ATT.Suggest_Enum>("Suggest");
			}
			set
			{
				SetPropertyValue("Suggest", value);
			}
		}
		/// <summary>
		/// Written under the same key by every writer except the Switch writer.
		/// </summary>
		[DefaultValue(false)]
		[ NodePropertyDefinition]
		[Category("Control Info")]
		public bool NotifyContextChange
		{
			get
			{
				return GetPropertyValue<bool>("NotifyContextChange");
			}
			set
			{
				SetPropertyValue("NotifyContextChange", value);
			}
		}
		/// <summary>
		/// For an Edit, the Descriptions input type makes ItemValues and ItemDescriptions visible
		/// and required. It also brings the Edit into the data-provider checks of
		/// InternalValidateData.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get
			{
				return GetPropertyValue<ATT.InputType_Enum>("InputType");
			}
			set
			{
				SetPropertyValue("InputType", value);
			}
		}
		/// <summary>
		/// Shown only for dynamic combo and list boxes. Choosing DataProvider swaps the
		/// attribute-based item properties for DataProvider, Parameters and the DataProviderItem
		/// properties. Writers emit it as the text "Attributes" or "DataProvider", and add no key
		/// for any other value.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ NodePropertyDefinition]
		[DefaultValue( ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get
			{
				return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
			}
			set
			{
				SetPropertyValue("DataSourceFrom", value);
			}
		}
		/// <summary>
		/// Resolved against the form's model whenever its output SDT is needed. When the
		/// data-provider checks apply, a null reference makes InternalValidateData report an error.
		/// A null reference also makes GetVariables yield nothing.
		/// </summary>
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[ NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}
		/// <summary>
		/// Its raw Data text is passed on as "DataProviderParameters" by the two dynamic writers.
		/// </summary>
		[ NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get
			{
				return GetPropertyValue<ObjectParametersType>("Parameters");
			}
			set
			{
				SetPropertyValue("Parameters", value);
			}
		}
		/// <summary>
		/// Writers emit only the referenced attribute's name, and only when BasedOn is Attribute,
		/// so a reference of another kind produces no "ControlItemValues" key. Its default comes
		/// from GetDefaultValue, which uses a parent variable's attribute.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ NodePropertyDefinition]
		public BasedOnReference ItemValues
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("ItemValues");
			}
			set
			{
				SetPropertyValue("ItemValues", value);
			}
		}
		/// <summary>
		/// Handled like ItemValues but written as "ControlItemDescription". GetDefaultValue has no
		/// case for it.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("ItemDescriptions");
			}
			set
			{
				SetPropertyValue("ItemDescriptions", value);
			}
		}
		/// <summary>
		/// Name of a field in the data provider's output SDT. IsValid checks it with the SDT root's
		/// GetItem, and InternalValidateData checks it with a case-insensitive match on root items.
		/// GetDefaultValue proposes the first leaf field whose type equals the parent's data type.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[ NodePropertyDefinition]
		[Description("ItemValues")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemValues
		{
			get
			{
				return GetPropertyValue<string>("DataProviderItemValues");
			}
			set
			{
				SetPropertyValue("DataProviderItemValues", value);
			}
		}	
		/// <summary>
		/// Handled like DataProviderItemValues. Its default is the first CHARACTER leaf field, and
		/// InternalValidateData also requires the field to be CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[ NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public string DataProviderItemDescriptions
		{
			get
			{
				return GetPropertyValue<string>("DataProviderItemDescriptions");
			}
			set
			{
				SetPropertyValue("DataProviderItemDescriptions", value);
			}
		}
		/// <summary>
		/// Defaults to true. It is written as "ControlSortDescription" by the Edit writer and both
		/// dynamic writers.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get
			{
				return GetPropertyValue<bool>("SortDescriptions");
			}
			set
			{
				SetPropertyValue("SortDescriptions", value);
			}
		}
		/// <summary>
		/// Written as its integer value by the Edit writer and both dynamic writers, even when
		/// Suggest is None.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[ NodePropertyDefinition]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get
			{
				return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator");
			}
			set
			{
				SetPropertyValue("FilterOperator", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[ NodePropertyDefinition]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get
			{
				return GetPropertyValue<bool>("CaseSensitive");
			}
			set
			{
				SetPropertyValue("CaseSensitive", value);
			}
		}	
		/// <summary>
		/// Defaults to 5 and is written as "MaxItems", by the Edit writer only.
		/// </summary>
		[ NodePropertyDefinition]
		[DefaultValue(5)]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get
			{
				return GetPropertyValue<int>("SuggestMaxItems");
			}
			set
			{
				SetPropertyValue("SuggestMaxItems", value);
			}
		}	
		/// <summary>
		/// Visible for both combo kinds, both list kinds and radio buttons.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(false)]
		[ NodePropertyDefinition]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get
			{
				return GetPropertyValue<bool>("EmptyItem");
			}
			set
			{
				SetPropertyValue("EmptyItem", value);
			}
		}
		/// <summary>
		/// The static combo, static list and radio writers include it only when EmptyItem is true,
		/// while both dynamic writers always include it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get
			{
				return GetPropertyValue<string>("EmptyItemText");
			}
			set
			{
				SetPropertyValue("EmptyItemText", value);
			}
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get
			{
				return GetPropertyValue<string>("ControlTitle");
			}
			set
			{
				SetPropertyValue("ControlTitle", value);
			}
		}
		/// <summary>
		/// Used only for Switch controls, where SetSwitchControlInfo packs it into a Properties
		/// block. CheckedValue and UncheckValue, by contrast, belong to check boxes.
		/// </summary>
		[Description("Checked Value")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get
			{
				return GetPropertyValue<string>("SwitchCheckedValue");
			}
			set
			{
				SetPropertyValue("SwitchCheckedValue", value);
			}
		}
		[NodePropertyDefinition]
		[Description("Unchecked Value")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get
			{
				return GetPropertyValue<string>("SwitchUncheckedValue");
			}
			set
			{
				SetPropertyValue("SwitchUncheckedValue", value);
			}
		}
		/// <summary>
		/// For a CheckBox, IsValid rejects a null or empty value. The check box writer emits it as
		/// "ControlCheckValue" even when it is null.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]		
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get
			{
				return GetPropertyValue<string>("CheckedValue");
			}
			set
			{
				SetPropertyValue("CheckedValue", value);
			}
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get
			{
				return GetPropertyValue<string>("UncheckValue");
			}
			set
			{
				SetPropertyValue("UncheckValue", value);
			}
		}
		/// <summary>
		/// Written as the integer "ControlDirection" by the radio writer only.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get
			{
				return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection");
			}
			set
			{
				SetPropertyValue("RadioDirection", value);
			}
		}
		/// <summary>
		/// Its Data text is written as "ControlWhere". The Edit and dynamic list box writers skip
		/// it when it is blank after trimming, while the dynamic combo box writer writes it
		/// whenever the object is non-null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get
			{
				return GetPropertyValue<ConditionType>("Conditions");
			}
			set
			{
				SetPropertyValue("Conditions", value);
			}
		}	
		/// <summary>
		/// Its Data text is written as "ControlRestrictedBy" by the Edit writer and both dynamic
		/// writers.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get
			{
				return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
			}
			set
			{
				SetPropertyValue("InstantiatedAttributes", value);
			}
		}
		/// <summary>
		/// Static value list for combo, list and radio controls. It is turned into text by the
		/// TypeDescriptor converter for its type and written as "ControlValues".
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get
			{
				return GetPropertyValue<CT_GXTXVAL_type>("Values");
			}
			set
			{
				SetPropertyValue("Values", value);
			}
		}
		/// <summary>
		/// Fills the caller's dictionary for the current ControlType by delegating to one writer
		/// per kind, and a kind with no case adds nothing. Writers use Dictionary.Add, so the
		/// dictionary must not already hold a key they write, or Add throws ArgumentException. The
		/// ref arguments pass the same dictionary, and no writer replaces it.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{	
			switch(ControlType) 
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
				default:
					break;
			};
		}
		/// <summary>
		/// Switch is the one kind whose "ControlType" entry is the text "Switch" rather than the
		/// enum's integer. Example: checked "Y" with an empty unchecked value gives
		/// "&lt;Properties&gt;", one CheckedValue fragment, then "&lt;/Properties&gt;". With both
		/// values empty, no WebUserControlProperties key is added.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", "Switch");
			if (!String.IsNullOrEmpty(SwitchCheckedValue) || !String.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder stringBuilderProperties = new StringBuilder();
				stringBuilderProperties.Append("<Properties>");
				if (!String.IsNullOrEmpty(SwitchCheckedValue))
				{
					stringBuilderProperties.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}
				if (!String.IsNullOrEmpty(SwitchUncheckedValue))
				{				
					stringBuilderProperties.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}
				stringBuilderProperties.Append("</Properties>");
				properties.Add("WebUserControlProperties", stringBuilderProperties.ToString());
			}
		}
		
		/// <summary>
		/// AddEmptyItem is always written, and EmptyItemText only when it is true. The key set is
		/// the same as in SetComboBoxControlInfo.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, Object> properties)
		{			
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if(EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values!=null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}
		/// <summary>
		/// Attribute-based keys and data-provider keys are each written when their own value is
		/// present, whatever DataSourceFrom holds.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (DataProvider != null) properties.Add("DataProvider", DataProvider);
			if (Parameters != null) properties.Add("DataProviderParameters", Parameters.Data);
			// Looks up the attribute by key in the form's model and writes its name.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			// Conditions whose text is empty or whitespace-only are skipped.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null) properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			if (DataProviderItemValues != null) properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null) properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			// The keys from here on are written unconditionally, even when the designer hides the
			// matching properties.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Writes the same keys as the dynamic list box, except CaseSensitive. ControlWhere is
		/// written whenever Conditions is non-null, even if its text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (DataProvider != null) properties.Add("DataProvider", DataProvider);
			if (Parameters != null) properties.Add("DataProviderParameters", Parameters.Data);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			if (DataProviderItemValues != null) properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null) properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			if (Conditions != null) properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null) properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Same keys and empty-item rule as the static list box writer.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}
		/// <summary>
		/// ControlTitle is written only when non-null, but the check and uncheck values are written
		/// even when null. Empty values are rejected only by IsValid.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Writes the static Values, the direction as an integer, and the empty-item keys under the
		/// same rule as the static list box.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			properties.Add("ControlDirection", (int)RadioDirection);

			properties.Add("NotifyContextChange", NotifyContextChange);

			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}
		/// <summary>
		/// Suggest mode, input type, filter operator, max items and the sort and case options are
		/// written unconditionally. Item attributes, conditions and instantiated attributes are
		/// written only when set.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			if (Conditions !=null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				 properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		/// <summary>
		/// Decides whether a property is shown, mostly from values in propertyBag rather than this
		/// node. A name with no case throws WebPanelDesignerException, so any property given a
		/// visible resolver needs a case here.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
					case "CheckedValue":
					case "UncheckValue":
					case "ControlTitle":
						return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

					// Suggest options need an Edit whose suggest mode is anything but None.
					case "FilterOperator":
					case "SuggestMaxItems":
						return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;

					case "CaseSensitive":
						return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit) && (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);

					case "Suggest":
					case "InputType":
						return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

					// Shown for dynamic kinds always, and for an Edit only when suggest is on.
					case "SortDescriptions":
						{
							ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
							return controlType == ATT.ControlType_Enum.DynamicComboBox ||
									controlType == ATT.ControlType_Enum.DynamicListBox ||
									(controlType == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
						}

					case "DataSourceFrom":
						{

							ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

							return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;
						}

					// Example: a DynamicComboBox with DataSourceFrom DataProvider shows these four
					// properties. The same control with Attributes shows ItemValues and
					// ItemDescriptions instead.
					case "DataProvider":
					case "DataProviderItemValues":
					case "DataProviderItemDescriptions":
					case "Parameters":
						{
							ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
							ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

							return (controlType == ATT.ControlType_Enum.DynamicComboBox || 
								   controlType == ATT.ControlType_Enum.DynamicListBox) && 
								   dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
						}
					// For an Edit, shown when suggest is on or InputType is Descriptions. For
					// dynamic kinds, shown unless the source is DataProvider. Hidden for every
					// other kind.
					case "ItemValues":
						{
							ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
							ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
							if (controlType == ATT.ControlType_Enum.Edit)
								return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
									   propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
							return (controlType == ATT.ControlType_Enum.DynamicComboBox || 
							       controlType == ATT.ControlType_Enum.DynamicListBox) && 
							       dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						}
					// Unlike ItemValues, suggest alone does not show descriptions on an Edit; only
					// InputType Descriptions does.
					case "ItemDescriptions":
						{
							ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
							ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
							if (controlType == ATT.ControlType_Enum.Edit)
								return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
							return (controlType == ATT.ControlType_Enum.DynamicComboBox || 
								     controlType == ATT.ControlType_Enum.DynamicListBox) &&
									 dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						}
					// Needs EmptyItem true in the bag and a kind for which EmptyItem itself is
					// shown.
					case "EmptyItemText":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
								(controlType == ATT.ControlType_Enum.DynamicComboBox ||
								controlType == ATT.ControlType_Enum.DynamicListBox ||
								controlType == ATT.ControlType_Enum.ComboBox ||
								controlType == ATT.ControlType_Enum.ListBox ||
								controlType == ATT.ControlType_Enum.RadioButton);
					}
					case "EmptyItem":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.DynamicComboBox ||
								controlType == ATT.ControlType_Enum.DynamicListBox ||
								controlType == ATT.ControlType_Enum.ComboBox ||
								controlType == ATT.ControlType_Enum.ListBox ||
								controlType == ATT.ControlType_Enum.RadioButton;
					}
					case "Values":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.ComboBox ||
								controlType == ATT.ControlType_Enum.ListBox ||
								controlType == ATT.ControlType_Enum.RadioButton;
					}
					// Only ControlType comes from propertyBag here. DataSourceFrom, Suggest and
					// InputType are read from this node's own stored properties.
					case "InstantiatedAttributes":
					case "Conditions":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
							return DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes;
						return controlType == ATT.ControlType_Enum.Edit && 
								(Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions);
					}
					// Compared through the node's own enum type, whose Switch member is used here.
					case "SwitchCheckedValue":
					case "SwitchUncheckedValue":
						return propertyBag.GetPropertyValue<ControlInfoNode.LanviRaControlType_Enum>("ControlType") == ControlInfoNode.LanviRaControlType_Enum.Switch;
					case "RadioDirection":
						return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
					default:
						// The message is formatted with the property name and this node's Path.
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
				}
				
		}
		/// <summary>
		/// Checks a candidate value for a property. It returns true whenever the property does not
		/// apply to the current settings, so only properties in use can fail. Names with no case
		/// throw WebPanelDesignerException.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				// Example: for a CheckBox an empty string gives false, while the same value on an
				// Edit gives true.
				case "UncheckValue":
				case "CheckedValue":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox)
						return true;
					return !String.IsNullOrEmpty(value as string);

				// A non-null value is required for an Edit when suggest is on or InputType is
				// Descriptions. It is also required for dynamic kinds whose source is not
				// DataProvider.
				case "ItemValues":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
								propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								return value != null;
							return true;
						}
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
						}
						return true;
					}
				case "ItemDescriptions":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								return value != null;
							return true;
						}
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
						}
						return true;
					}
				// A null value or a non-provider source passes. Otherwise the name must exist in
				// the provider's output SDT, and a provider reference that is null or unresolved
				// also passes.
				case "DataProviderItemValues":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
							return true;
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}
				case "DataProviderItemDescriptions":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
							return true;
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		/// <summary>
		/// Adds errors to output and returns false if any was added. The switch layout is checked
		/// first. The provider, its output SDT, the value field and the description field are
		/// checked only for dynamic combo or list boxes, or an Edit with InputType Descriptions,
		/// and only when the source is DataProvider. A missing provider or SDT ends the checks,
		/// since later lookups need it.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			// Switch is accepted only when the root form's generator is RWDLayoutBase. The error
			// does not end the method, but a Switch control then returns at the next check.
			if (ControlType == LanviRaControlType_Enum.Switch && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWDLayoutBase)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			// Example: a static ComboBox, or an Edit whose InputType is not Descriptions, returns
			// here with only the switch result.
			if (ControlType != LanviRaControlType_Enum.DynamicComboBox &&
				ControlType != LanviRaControlType_Enum.DynamicListBox &&
				(ControlType != LanviRaControlType_Enum.Edit || InputType != ATT.InputType_Enum.Descriptions))
				return isValid;
			if (DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
				return isValid;
			if (DataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
				return isValid;
			}
			// A reference that does not resolve to a DataProvider gets the same message as an
			// empty one.
			DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
				return isValid;
			}
			// OutputSDT is read from the provider's properties and resolved in the provider's own
			// model.
			SDT sdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
			if (sdt == null)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
				return isValid;
			}
			// A missing value field is reported without returning, so a missing description field
			// is reported in the same pass.
			string dataProviderItemValue = DataProviderItemValues;
			if (String.IsNullOrEmpty(dataProviderItemValue))
			{
				output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			else
			{
				// The match is case-insensitive and covers only top-level SDT items: "id" matches
				// "Id", but a field inside a nested level is not found.
				Func<IStructureItem, bool> findItemValue = i => i.Name.Equals(dataProviderItemValue, StringComparison.InvariantCultureIgnoreCase);
				if (!(((IEnumerable<IStructureItem>)sdt.SDTStructure.Root.Items).FirstOrDefault(findItemValue) is SDTItem))
				{
					output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dataProviderItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
			}
			string dataProviderItemDescription = DataProviderItemDescriptions;
			if (String.IsNullOrEmpty(dataProviderItemDescription))
			{
				output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
				return isValid;
			}
			// The description field must also be a text type: CHARACTER, VARCHAR or LONGVARCHAR. A
			// numeric field with the right name still fails.
			Func<IStructureItem, bool> findItemDescription = i => i.Name.Equals(dataProviderItemDescription, StringComparison.InvariantCultureIgnoreCase);
			SDTItem item = ((IEnumerable<IStructureItem>)sdt.SDTStructure.Root.Items).FirstOrDefault(findItemDescription) as SDTItem;
			if (item == null)
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dataProviderItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			else if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dataProviderItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			return isValid;
		}
		
		/// <summary>
		/// Returns true when no provider is given, which leaves unresolved providers to
		/// InternalValidateData. Otherwise it looks up the value's text with the SDT root's
		/// GetItem.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;
			return (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}
		/// <summary>
		/// A null reference gives null, and so does a reference to an object of another type,
		/// through the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}
		/// <summary>
		/// Returns the typed object behind the parent node: the attribute for an AttributeNode, or
		/// the BasedOn object for a VariableNode. Either gives null when its link is empty, and any
		/// other parent throws WebPanelDesignerException.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is AttributeNode)
			{
				if (((AttributeNode)Parent).Attribute == null)
				{
					return null;
				}
				return ((AttributeNode)Parent).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
			}
			else if (Parent is VariableNode)
			{
				if (((VariableNode)Parent).BasedOn != null)
				{
					return KBObject.Get(FormDesignerPart.Model, ((VariableNode)Parent).BasedOn.ObjKey) as ITypedObject;
				}
				else 
				{
					return null;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}
		/// <summary>
		/// Supplies defaults for the three properties that use this resolver. It always returns
		/// true, possibly with a null value, and throws for any other name.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			switch (propertyName)
			{
				// A default exists only when the parent is a variable based on an attribute: a
				// BasedOnReference to that same attribute. An attribute parent gets null.
				case "ItemValues":
					{
						if (!(Parent is VariableNode))
						{
							value = null;
							return true;
						}
						VariableNode variable = Parent as VariableNode;
						if (!variable.IsBasedOnAttribute())
						{
							value = null;
							return true;
						}
						value = new BasedOnReference(variable.BasedOn.ObjKey);
						return true;
					}
				// Example: a NUMERIC parent attribute and an output SDT whose leaves are Name
				// (CHARACTER) then Id (NUMERIC) give "Id". No provider, or no matching leaf, gives
				// null.
				case "DataProviderItemValues":
					{
						dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							eDBType type = GetDataType((BaseDesignerNode)Parent);
							value = GetFirstSDTItemByType(dataProvider, type);
							return true;
						}
						return true;
					}
				// Uses the first CHARACTER leaf whatever the parent's type. Only exact CHARACTER
				// matches are picked, though validation also accepts VARCHAR and LONGVARCHAR.
				case "DataProviderItemDescriptions":
					{
						dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
							return true;
						}
						return true;
					}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}
		/// <summary>
		/// Walks the output SDT's items in the order GetItems returns them, skipping non-leaf
		/// items. It returns the name of the first item of exactly the given type, or null if none
		/// matches. The using block disposes the enumerator even on the early return.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			using (var enumerator = (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SDTItem item = enumerator.Current;
					if (!item.IsLeafItem)
						continue;
					if (item.Type != type)
						continue;
					return item.Name;
				}
			}
			return null;
		}
		/// <summary>
		/// Data type of an attribute or variable node, used to match provider fields. A variable
		/// with no BasedOn counts as NUMERIC, and any other node kind throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode variable = node as VariableNode;
				if (variable.BasedOn != null)
				{
					return variable.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				}
				else
				{
					return eDBType.NUMERIC;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}
		/// <summary>
		/// Iterator, so nothing runs until it is enumerated, and it yields at most one variable. It
		/// yields only for a dynamic combo or list box under an AdvancedFilters ancestor whose
		/// source is a set DataProvider.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode controlInfo = this;
			if (controlInfo.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox &&
				controlInfo.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				yield break;
			if (controlInfo.GetParent<AdvancedFilters>() == null)
				yield break;
			if (controlInfo.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
				yield break;
			if (controlInfo.DataProvider == null)
				yield break;
			// The provider reference is resolved twice: once for its output SDT and once for its
			// OutputCollection flag.
			SDT dataProviderSdt = ((PropertiesObject)controlInfo.DataProvider.GetKBObject(FormDesignerPart.Model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			bool isOutputCollection = ((PropertiesObject)controlInfo.DataProvider.GetKBObject(FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection");
			Variable varObj = new Variable(varPart);
			// With a collection output, the variable is typed on the whole SDT. Otherwise it is
			// typed on the SDT level named by the root's CollectionItemName.
			if (isOutputCollection)
			{
				CommonHelpers.DefineVariableOnSDT(varObj, dataProviderSdt);
			}
			else
			{
				string itemName = (string)dataProviderSdt.SDTStructure.Root.CollectionItemName;
				CommonHelpers.DefineVariableOnSDTLevel(varObj, dataProviderSdt, itemName);
			}
			// The tag equals the name in the VariableDef attribute on the class, which builds the
			// variable name from "DP_SDT_ITEM_" and the node's internal name.
			yield return new FormVariable(varObj, "DataProviderSdtItem");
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
