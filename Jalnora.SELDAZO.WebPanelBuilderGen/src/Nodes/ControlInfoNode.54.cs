/*
 * Describes one form control bound to a variable or attribute and turns that description into a
 * flat name/value dictionary for generation. Each setting is stored in the node's property bag
 * under its own name. IsVisibleProperty, IsValid and GetDefaultValue each switch on a property
 * name, read the other settings, and throw for a name they have no case for.
 * GetControlInfoProperties dispatches on ControlType to one builder per control kind, and
 * InternalValidateData checks data provider settings against the provider's output SDT. A dynamic
 * combo or list box inside advanced filters that reads from a data provider also gets an SDT
 * variable from GetVariables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), ImageProperties = "ControlType", InternalNameVisible = false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Protected, "DP_SDT_ITEM_{InternalName}", true)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Stored under the key "ControlType" in the property bag. IsVisibleProperty and IsValid
		/// read that same entry back, mostly as ATT.ControlType_Enum, and GetControlInfoProperties
		/// switches on it to pick the builder.
		/// </summary>
		[NodePropertyDefinition]
		[Description(""),
		DefaultValue(Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit),
		Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for edit controls. Any value other than NoSuggest turns on the
		/// suggest-related properties and makes ItemValues required in IsValid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.NoSuggest),
		Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Has no resolver attribute and no case in IsVisibleProperty. Every builder in
		/// GetControlInfoProperties except the Switch one emits it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false),
		Category("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { this.SetPropertyValue("NotifyContextChange", value); }
		}

		[BaseDesignerNodeVisibleResolver("ControlType"),
		NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Chooses between attribute-based and data-provider-based items for dynamic combo and list
		/// boxes. The dynamic builders emit it as the string "Attributes" or "DataProvider", and
		/// any other value adds no entry.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Shown only when DataSourceFrom is DataProvider on a dynamic combo or list box, and
		/// limited to DataProvider objects by KBObjectReferenceSettings. InternalValidateData
		/// reports it as missing when the data provider source is chosen and it is null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[KBObjectReferenceSettings(new Type[]{ typeof(DataProvider) })]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Shown together with DataProvider. The dynamic builders emit its Data as
		/// "DataProviderParameters" whenever it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from the "ItemValues" case of GetDefaultValue, which copies the
		/// attribute the parent variable is based on. Only attribute-based references reach the
		/// generated dictionary, as the attribute's name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Unlike ItemValues, this is shown for an edit only when InputType is Selector, not when
		/// suggest alone is on.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Names a top-level item of the data provider's output SDT. The default is the first leaf
		/// item whose type equals the parent's data type, and both IsValid and InternalValidateData
		/// check that the named item exists.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Defaults to the first CHARACTER leaf of the output SDT. InternalValidateData also
		/// requires the named item to be CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Written as a number by the Edit builder and both dynamic builders, whatever Suggest
		/// holds.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Emitted as "MaxItems", and only by the Edit builder.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Shown only while EmptyItem is true. The ListBox, ComboBox and RadioButton builders emit
		/// the text only in that case, while the dynamic builders always emit it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Used only by the Switch builder, which writes it into a "&lt;Properties&gt;" fragment
		/// rather than as its own dictionary entry.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}

        /// <summary>
        /// A checkbox-only value. IsValid rejects it when empty or null on a checkbox and accepts
        /// anything for other control types.
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Condition text for dynamic controls fed by attributes and for edits with suggest or
		/// selector input. The Edit and DynamicListBox builders skip it when its Data is blank or
		/// whitespace; the DynamicComboBox builder does not.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// The fixed item list for combo, list and radio controls, emitted as "ControlValues" in
		/// the string form produced by its TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Fills properties with the entries for the current ControlType. Dictionary.Add throws on
		/// a duplicate key, so the dictionary passed in must not already hold any key the chosen
		/// builder writes, such as "ControlType". A ControlType with no case here adds nothing.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (this.ControlType)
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
		
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			// Switch is written as the string "Switch", while every other builder writes the
			// numeric enum value.
			properties.Add("ControlType", "Switch");
			// The properties fragment is built only when at least one value is set. For example,
			// checked value "Y" with an empty unchecked value gives "<Properties>", then the
			// CheckedValue fragment from Helpers.GetPropertyObjectString, then "</Properties>".
			// When both values are empty, no WebUserControlProperties entry is added.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue)) 
			{			
				StringBuilder controlProperties = new StringBuilder();
				controlProperties.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
					controlProperties.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
					controlProperties.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				controlProperties.Append("</Properties>");
				properties.Add("WebUserControlProperties", controlProperties.ToString());
			}
		}
		
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", this.EmptyItem); 
			// EmptyItemText is written only while EmptyItem is on, so the generator sees the text
			// key only when an empty item is requested.
			if (this.EmptyItem) 
			{
				properties.Add("EmptyItemText", this.EmptyItemText);		
			}
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			// TypeDescriptor.GetConverter picks the converter registered for the Values type, and
			// the generator receives that converter's string form.
			if (this.Values != null)
					properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);
			
			// DataSourceFrom goes out as a string name rather than its number. A value other than
			// these two writes no entry.
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
					
			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
					
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			// Only attribute references are resolved: KBObject.Get looks up the object by key in
			// the form's model, and its Name is emitted. A BasedOn of any other kind leaves
			// ControlItemValues out.
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.AttributeReference)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.AttributeReference)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
				
			// Conditions whose Data text is empty or only whitespace are left out, so no blank
			// ControlWhere reaches the generator.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.ToString().Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);
				
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
		
			// These are written whenever they are non-null, even when DataSourceFrom is
			// Attributes, and an empty string still produces an entry.
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
					
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			
			properties.Add("FilterOperator", (int)this.FilterOperator);	
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			// Unlike the ListBox builder, this one always writes both empty-item keys, whatever
			// EmptyItem holds.
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
			
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);
			
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
					
			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
					
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.AttributeReference)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.AttributeReference)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
		
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
					
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
				
			// Here Conditions is written whenever it is non-null, blank text included; the Edit
			// and DynamicListBox builders trim the text and skip it when blank.
			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);
				
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			
			// No CaseSensitive entry is written for a dynamic combo box, unlike the dynamic list
			// box.
			properties.Add("FilterOperator", (int)this.FilterOperator);	
			properties.Add("ControlSortDescription", this.SortDescriptions);	
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
			
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem) 
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
			properties.Add("NotifyContextChange", this.NotifyContextChange);	
			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}
			
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			// The title is optional, but the checked and unchecked values are always written,
			// nulls included. Empty values are rejected by IsValid, not here.
			if(this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
			
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			if (this.Values != null) 
				properties.Add("ControlValues",TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			// The direction is written as the enum's numeric value.
			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);		
			}
		}
			
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);

			// Suggest is written under the key "EditAutocomplete" as its numeric value.
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
				
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.AttributeReference)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.AttributeReference)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
				
			if (this.Conditions != null && !string.IsNullOrEmpty((this.Conditions).Data.ToString().Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);
				
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);
			// This entry is unconditional. With the default of 5, the generator receives 5 even
			// when Suggest is NoSuggest.
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Answers whether the property grid shows a property, reading the other settings mostly
		/// from propertyBag. Each property name needs a case here. An unknown name falls to the
		/// default and throws a WebPanelDesignerException that names the property and this node's
		/// Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
            switch (propertyName)
            {
                case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// Switch exists only in the LanviRa enum, so this case reads ControlType as
					// that type. The other cases read it as the GeneXus control type.
					return propertyBag.GetPropertyValue<ControlInfoNode.LanviRaControlType_Enum>("ControlType") == ControlInfoNode.LanviRaControlType_Enum.Switch;
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;
				case "Values":
					// Only controls with a fixed item list show Values.
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.ComboBox
						|| controlType == ATT.ControlType_Enum.Listbox
						|| controlType == ATT.ControlType_Enum.RadioButton;
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicCombobox
						|| controlType == ATT.ControlType_Enum.DynamicListBox
						|| controlType == ATT.ControlType_Enum.ComboBox
						|| controlType == ATT.ControlType_Enum.Listbox
						|| controlType == ATT.ControlType_Enum.RadioButton;
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// EmptyItemText is hidden whenever EmptyItem is off, before the control type
					// is checked.
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					return controlType == ATT.ControlType_Enum.DynamicCombobox
						|| controlType == ATT.ControlType_Enum.DynamicListBox
						|| controlType == ATT.ControlType_Enum.ComboBox
						|| controlType == ATT.ControlType_Enum.Listbox
						|| controlType == ATT.ControlType_Enum.RadioButton;
				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicCombobox
						|| controlType == ATT.ControlType_Enum.DynamicListBox;
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// Data provider settings apply only to dynamic combo and list boxes, and then
					// only when DataSourceFrom is DataProvider. For example, a DynamicListBox with
					// an Attributes source hides all four.
					if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// In this case ControlType comes from propertyBag, but DataSourceFrom, Suggest
					// and InputType come from this node's own properties. Dynamic controls show
					// conditions only with an attribute source; edits show them with suggest on or
					// with selector input.
					if ((controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
						this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
						return true;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return this.Suggest != ATT.Suggest_Enum.NoSuggest || this.InputType == ATT.InputType_Enum.Selector;
				case "ItemValues":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						// An edit shows item values for suggest or for selector input; for
						// example, Suggest NoSuggest with InputType Selector still shows
						// ItemValues. Dynamic controls show it unless the items come from a data
						// provider.
						if (controlType == ATT.ControlType_Enum.Edit)
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest
								|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Selector;
						if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						return false;
					}
				case "ItemDescriptions":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						// Item descriptions follow only selector input on an edit; suggest alone
						// does not show them.
						if (controlType == ATT.ControlType_Enum.Edit)
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Selector;
						if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						return false;
					}
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// Dynamic controls always show SortDescriptions, edits show it only with
					// suggest on, and other control types never show it.
					if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return true;
					if (controlType != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest;
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					// These three suggest options are shown only for an edit whose Suggest is not
					// NoSuggest.
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest;
				default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Returns whether value is acceptable for propertyName given the other settings in
		/// propertyBag, where true means no complaint. A setting that does not apply to the current
		/// control type is accepted as is. An unhandled name throws.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
            {
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox)
						return true;
					// The as cast yields null for a non-string value, so such a value counts as
					// empty here.
					return !string.IsNullOrEmpty(value as string);
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.NoSuggest
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Selector)
							return value != null;
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Selector || value != null;
					if (controlType == ATT.ControlType_Enum.DynamicCombobox || controlType == ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
					return true;
				case "DataProviderItemValues":
					// Not checked unless the source is a data provider and a value was given. An
					// empty choice is left to InternalValidateData, which reports it.
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					// The value must name an item on the root level of the selected data
					// provider's output SDT. If no data provider resolves,
					// SDTDataProviderContainsItem accepts the value.
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				case "DataProviderItemDescriptions":
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Collects errors into output and returns false if any were added. A missing data
		/// provider, an output SDT that cannot be found, or an empty item description returns at
		/// once and skips the later checks. An empty or unmatched item value is reported and
		/// checking continues, so a single call can add several errors.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			if (this.ControlType == LanviRaControlType_Enum.Switch)
			{
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				// For a switch control, any generator value other than the enum's default is
				// reported as an error.
				if (webForm.WebFormGenerator != default(WebFormGenerators_Enum))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
			}
			
			// The data provider checks cover dynamic combo and list boxes and edits with selector
			// input, and run only when DataSourceFrom is DataProvider.
			if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox
				|| this.ControlType == LanviRaControlType_Enum.DynamicListBox
				|| (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Selector))
			{
				if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{					
					if (this.DataProvider == null)
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
						return isValid;
					}

					// The output SDT is read from the data provider's "OutputSDT" property and
					// resolved in the provider's own model.
					DataProvider dataProvider = (this.DataProvider).GetKBObject(this.FormDesignerPart.Model) as DataProvider;
					SDT sdtDataProvider = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
					if (sdtDataProvider == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
						return isValid;
					}

					// The item value must be non-empty and must match, ignoring case under the
					// invariant culture, the name of an entry directly under the output SDT root.
					// That entry must be an SDTItem rather than a level, and nested items are not
					// searched.
					string dpItemValue = this.DataProviderItemValues;
					if (string.IsNullOrEmpty(dpItemValue))
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
					else if (!(sdtDataProvider.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}

					string dpItemDescription = this.DataProviderItemDescriptions;
					if (string.IsNullOrEmpty(dpItemDescription))
					{
						output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
						return isValid;
					}

					// The description item is found the same way and must then be CHARACTER,
					// VARCHAR or LONGVARCHAR. For example, a NUMERIC item named in
					// DataProviderItemDescriptions is found but reported as not a string.
					SDTItem descriptionItem = sdtDataProvider.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
					if (descriptionItem == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
					else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.LONGVARCHAR && descriptionItem.Type != eDBType.VARCHAR)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
				}
			}
			
			return isValid;
		}

		/// <summary>
		/// Returns true when the data provider is null, leaving that case to other checks.
		/// Otherwise it looks up value.ToString() with SDTLevel.GetItem on the root level only.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;
			// A data provider without an output SDT makes the value invalid, as in
			// InternalValidateData.
			SDT dataProviderSdt = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model)) as SDT;
			if (dataProviderSdt == null)
				return false;
			SDTLevel sdtItems = dataProviderSdt.SDTStructure.Root;
			// Both IsValid callers return earlier when value is null, so ToString is not reached
			// on null from them.
			SDTItem sdtItem = sdtItems.GetItem(value.ToString());
			return sdtItem != null;
		}

		/// <summary>
		/// A null reference gives null. A reference that resolves to something other than a
		/// DataProvider also gives null, through the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			return (objectReference == null ? null : (objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider));
		}
	
		#endregion

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Supplies defaults by property name. For each handled name it returns true even when
		/// value is null because nothing fits; an unhandled name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
            {
				case "ItemValues":
					// ItemValues defaults to the attribute the parent variable is based on. Any
					// other parent, or a variable not based on an attribute, gives null.
					VariableNode variableNode = this.Parent as VariableNode;
					if (variableNode != null && variableNode.IsBasedOnAttribute())
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
					else
						value = null;
					break;
				case "DataProviderItemValues":
					{
						DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							// The default item value is the first leaf of the output SDT whose
							// type equals the parent's data type. For example, a parent variable
							// with no BasedOn counts as NUMERIC, so the first NUMERIC leaf is
							// chosen.
							eDBType attDataType = this.GetDataType(this.Parent);
							value = GetFirstSDTItemByType(dataProvider, attDataType);
						}
					}
					break;
				case "DataProviderItemDescriptions":
					{
						DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						// Descriptions default to the first leaf of exactly CHARACTER type. A
						// VARCHAR or LONGVARCHAR item, which InternalValidateData accepts, is not
						// picked as a default.
						if (dataProvider != null)
							value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					}
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}
		
		/// <summary>
		/// Returns the name of the first top-level leaf item of exactly the given type, or null
		/// when none matches or the output SDT does not exist.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			SDT dataProviderSdt = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model)) as SDT;
			if (dataProviderSdt == null)
				return null;
			SDTLevel sdtItems = dataProviderSdt.SDTStructure.Root;
		
			// The first match returned by GetItems<SDTItem> on the root wins. Only leaf items
			// whose type equals the requested one qualify.
			foreach (SDTItem sdtItem in sdtItems.GetItems<SDTItem>())
			{
				if (sdtItem.IsLeafItem && sdtItem.Type == type)
					return sdtItem.Name;
			}
			return null;
		}
		
		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Returns the KB object behind the parent as ITypedObject: the object a parent variable is
		/// based on, or the attribute of a parent attribute node. A missing reference gives null,
		/// and so does a resolved object that is not an ITypedObject. Any other parent node type
		/// throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode variableNode = this.Parent as VariableNode;
				if (variableNode.BasedOn == null)
					return null;
				return KBObject.Get(this.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
			}
			
			if (this.Parent is AttributeNode)
			{
				AttributeNode attributeNode = this.Parent as AttributeNode;
				if (attributeNode.Attribute == null)
					return null;
				return attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
			}
			
			throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		
		#endregion

		/// <summary>
		/// Finds the data type used to pick a default DataProviderItemValues. An attribute gives
		/// its own Type, a variable with no BasedOn counts as NUMERIC, and a based variable takes
		/// the type of its typed object. Any other node throws a WebPanelDesignerException.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			VariableNode baseVariable;

            if (node is AttributeNode)
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			else if (node is VariableNode)
			{
				baseVariable = (node as VariableNode);
				if (baseVariable.BasedOn == null)
					return Jalnora.Genexus.Common.eDBType.NUMERIC;
				else 
					return ((baseVariable.BasedOn).GetTypedObject((this.FormDesignerPart).Model)).Type;
			}
			else
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);

		}
		
		/// <summary>
		/// An iterator whose body runs only when the result is enumerated, yielding at most one
		/// variable. The variable is declared only for a dynamic combo or list box that has an
		/// AdvancedFilters ancestor and takes its items from a data provider; otherwise the
		/// sequence is empty.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if ((this.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				this.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				this.GetParent<AdvancedFilters>() != null &&
				this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
				KBObject dataProvider = (this.DataProvider).GetKBObject(this.FormDesignerPart.Model);
				SDT outSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
				bool isCollection = ((this.DataProvider).GetKBObject(this.FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection");
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                // When the provider's OutputCollection is true, the variable is defined on the
                // whole output SDT. Otherwise it is defined on the SDT level named by the root's
                // CollectionItemName.
                if (isCollection)
				{
					CommonHelpers.DefineVariableOnSDT(var, outSdt);
				}
				else
				{
					string dataCollection = outSdt.SDTStructure.Root.CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(var, outSdt, dataCollection);
				}
				// "DataProviderSdtItem" matches the VariableDef attribute on the class, whose name
				// pattern includes the node's InternalName.
				yield return new FormVariable(var, "DataProviderSdtItem");
			}
		}

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

	}
}
