/*
 * Holds the control settings of one form field in a web panel designer and turns them into
 * generator properties. Each setting is a designer property kept in the base node's property bag
 * under its own name. IsVisibleProperty, IsValid and GetDefaultValue answer the resolver
 * attributes on those properties by reading sibling values from the bag passed in.
 * GetControlInfoProperties picks one Set...ControlInfo method by ControlType and fills a
 * caller-supplied dictionary, while InternalValidateData reports errors for Switch controls and
 * for lists fed by a data provider. Types and default item names come from the parent VariableNode
 * or AttributeNode and from the data provider's output SDT, resolved through the form's model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.Helpers;
using P = Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Framework.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Locations;
using LanviRa.Resources;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the private variable template that GetVariables fills; the key DataProviderSdtItem
	/// must match the name given to the FormVariable there, and the variable name is built from the
	/// node's InternalName.
	/// </summary>
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible=false, ImageProperties="ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, 
		INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Selects which Set...ControlInfo method GetControlInfoProperties runs, and drives most
		/// visibility and validity answers below. The default comes from the ATT enum while the
		/// property type is LanviRaControlType_Enum, and IsVisibleProperty reads the same bag value
		/// as ATT.ControlType_Enum in every case except the Switch one.
		/// </summary>
		[Description("")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			// Each accessor stores its value in the base property bag under a string key that must
			// stay equal to the property name, because IsVisibleProperty, IsValid and
			// GetDefaultValue switch on these same strings.
			get { return base.GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { base.SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// When Suggest is anything but Dont on an Edit control, ItemValues becomes visible and
		/// required and the suggest tuning properties appear; SetEditControlInfo writes it as the
		/// int EditAutocomplete.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum.Dont)]
		public ATT.Suggest_Enum Suggest
		{
			get { return base.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { base.SetPropertyValue("Suggest", value); }
		}
		
		/// <summary>
		/// Copied unchanged into the output by every Set...ControlInfo method except the Switch
		/// one.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return (base.GetPropertyValue<bool>("NotifyContextChange")); }
			set { base.SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Only visible for Edit. Set to Descriptions, it makes ItemValues and ItemDescriptions
		/// required and also brings the edit into the data provider checks of InternalValidateData.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return base.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { base.SetPropertyValue("InputType", value); }
		}
		
		/// <summary>
		/// The dynamic list methods map only the Attributes and DataProvider members to text; any
		/// other value adds no DataSourceFrom entry. Choosing DataProvider hides ItemValues,
		/// ItemDescriptions, Conditions and InstantiatedAttributes and shows the data provider
		/// fields instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[NodePropertyDefinition]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return base.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { base.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Resolved against FormDesignerPart.Model each time it is used; its OutputSDT property
		/// supplies the items that IsValid and InternalValidateData check and that GetDefaultValue
		/// picks from.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { base.SetPropertyValue("DataProvider", value); }
		}
		
		/// <summary>
		/// Its Data text is passed as DataProviderParameters by both dynamic list methods whenever
		/// the value is not null, whatever DataSourceFrom holds.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Only attribute-based references reach the output, as the attribute's name; a reference
		/// based on anything else is left out. The default comes from GetDefaultValue, which reuses
		/// the attribute behind the parent variable.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
		{
			get { return base.GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { base.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Written as ControlItemDescription only when based on an attribute, whose name is looked
		/// up by ObjKey in the model.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return base.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { base.SetPropertyValue("ItemDescriptions", value); }
		}
		
		/// <summary>
		/// Holds the name of an item at the root of the data provider's output SDT. Its default is
		/// the first leaf item whose type equals the parent field's type, and InternalValidateData
		/// requires it whenever the source is a data provider.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return (string)base.GetPropertyValue<string>("DataProviderItemValues"); }
			set { base.SetPropertyValue("DataProviderItemValues", value); }
		}
		
		/// <summary>
		/// Works like DataProviderItemValues, but the default only looks for CHARACTER leaves,
		/// while validation also accepts VARCHAR and LONGVARCHAR items.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemDescriptions")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return (string)base.GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { base.SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		
		/// <summary>
		/// Written as ControlSortDescription by the Edit method and both dynamic methods; shown for
		/// dynamic types and for edits with suggest.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return (bool)base.GetPropertyValue<bool>("SortDescriptions"); }
			set { base.SetPropertyValue("SortDescriptions", value); }
		}
		
		/// <summary>
		/// Written as an int by the Edit method and both dynamic methods, although the designer
		/// only shows it for edits with suggest.
		/// </summary>
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return (ATT.FilterOperator_Enum)base.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { base.SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Written by the Edit and dynamic list box methods, but not by the dynamic combo box one.
		/// </summary>
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return (bool)base.GetPropertyValue<bool>("CaseSensitive"); }
			set { base.SetPropertyValue("CaseSensitive", value); }
		}
		
		/// <summary>
		/// Written as MaxItems by SetEditControlInfo only; the default 5 applies when the value was
		/// never set.
		/// </summary>
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return (int)base.GetPropertyValue<int>("SuggestMaxItems"); }
			set { base.SetPropertyValue("SuggestMaxItems", value); }
		}
		
		/// <summary>
		/// Shown for combo, list and radio types. Static combo box, list box and radio button write
		/// EmptyItemText only when this is true, while the dynamic types always write it.
		/// </summary>
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			get { return (bool)base.GetPropertyValue<bool>("EmptyItem"); }
			set { base.SetPropertyValue("EmptyItem", value); }
		}
		
		/// <summary>
		/// Visible only when EmptyItem is true and the control type supports an empty item.
		/// </summary>
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue("GX_EmptyItemText")]
		public string EmptyItemText
		{
			get { return (string)base.GetPropertyValue<string>("EmptyItemText"); }
			set { base.SetPropertyValue("EmptyItemText", value); }
		}
		
		/// <summary>
		/// Used only by SetCheckBoxControlInfo, which skips it when null; an empty string is still
		/// written.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return (string) base.GetPropertyValue<string>("ControlTitle"); }
			set { base.SetPropertyValue("ControlTitle", value); }
		}
		
		/// <summary>
		/// Switch values are not written as plain entries; SetSwitchControlInfo wraps whichever of
		/// the two is non-empty into one WebUserControlProperties string.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return (string) base.GetPropertyValue<string>("SwitchCheckedValue"); }
			set { base.SetPropertyValue("SwitchCheckedValue", value); }
		}
		
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return (string) base.GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { base.SetPropertyValue("SwitchUncheckedValue", value); }
		}
		
		/// <summary>
		/// Required for check boxes: IsValid rejects null or empty text when ControlType is
		/// CheckBox and accepts anything for other types.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return (string) base.GetPropertyValue<string>("CheckedValue"); }
			set { base.SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Paired with CheckedValue; SetCheckBoxControlInfo writes both for every check box, even
		/// when they are empty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return (string) base.GetPropertyValue<string>("UncheckValue"); }
			set { base.SetPropertyValue("UncheckValue", value); }
		}
		
		/// <summary>
		/// The default is taken from the SDTITEM enum while the property uses
		/// ATT.RadioDirection_Enum; SetRadioButtonControlInfo writes it as the int
		/// ControlDirection.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return (ATT.RadioDirection_Enum)base.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { base.SetPropertyValue("RadioDirection", value); }
		}
		

		/// <summary>
		/// Its Data text becomes ControlWhere. The Edit and dynamic list box methods skip text that
		/// is only whitespace, but the dynamic combo box method writes any non-null value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return base.GetPropertyValue<ConditionType>("Conditions"); }
			set { base.SetPropertyValue("Conditions", value); }
		}
		
		/// <summary>
		/// Its Data is written as ControlRestrictedBy whenever the value is not null, with no check
		/// for emptiness.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return base.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { base.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Fixed item list for combo box, list box and radio button; it is turned into text through
		/// its TypeDescriptor converter before going into ControlValues.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return base.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { base.SetPropertyValue("Values", value); }
		}
		
		/// <summary>
		/// Adds this node's control entries to the caller's dictionary. Each Set method uses
		/// Dictionary.Add, so a key already present, such as ControlType, throws ArgumentException.
		/// A ControlType outside the eight cases adds nothing. All Set methods but the Switch one
		/// write ControlType as its int value, while Switch writes the text Switch.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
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
		/// Builds the user control properties only when at least one value is set. Example:
		/// CheckedValue "Y" with an empty unchecked value gives &lt;Properties&gt;, then the
		/// helper's string for CheckedValue, then &lt;/Properties&gt;. With both values empty, no
		/// WebUserControlProperties entry is added.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");
			if(!String.IsNullOrEmpty(SwitchUncheckedValue) || !String.IsNullOrEmpty(SwitchCheckedValue))
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("<Properties>");
				if(!String.IsNullOrEmpty(SwitchCheckedValue))
					sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if(!String.IsNullOrEmpty(SwitchUncheckedValue))
					sb.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				sb.Append("</Properties>");
				properties.Add("WebUserControlProperties", sb.ToString());
			}
		}

		/// <summary>
		/// Writes the same entries as SetComboBoxControlInfo; only the ControlType int differs.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			
			properties.Add("AddEmptyItem", EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);

			if (this.Values != null)
			{
				// The converter is looked up on the runtime value, so ControlValues holds whatever
				// text that converter produces for the CT_GXTXVAL_type instance.
				TypeConverter converter = TypeDescriptor.GetConverter(this.Values);
				properties.Add("ControlValues", converter.ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// Writes every setting a dynamic list box can use, whether or not the data source makes it
		/// relevant, so attribute-based ItemValues and data provider item names can both appear.
		/// Unlike the combo version, it trims Conditions before writing ControlWhere and it adds
		/// CaseSensitive.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			// Only the attribute's name is written, not the reference itself, so the generator
			// sees plain attribute names.
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.Conditions != null)
			{
				// Text made only of whitespace writes no ControlWhere entry; Data has to be
				// non-null here because Trim is called on it.
				if (this.Conditions.Data.Trim().Length > 0)
					properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			// A null name skips the entry, but an empty string is still written.
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Mirrors the dynamic list box method, except that ControlWhere is written for any
		/// non-null Conditions, CaseSensitive is not written, and the item specifiers come before
		/// the conditions.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Writes the control type, the empty item pair, NotifyContextChange and the converted
		/// fixed values; EmptyItemText follows only a true EmptyItem.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
		
			properties.Add("AddEmptyItem", EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
					
			properties.Add("NotifyContextChange", this.NotifyContextChange);

			if (this.Values != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(this.Values);
				properties.Add("ControlValues", converter.ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// CheckedValue and UncheckValue go out even when null, since a Dictionary of object
		/// accepts null values; IsValid is what requires them to be filled in.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}

			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}
		
		/// <summary>
		/// Writes ControlValues when present, then direction, NotifyContextChange and the empty
		/// item flag; EmptyItemText follows only a true EmptyItem, as in the static combo method.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			if (this.Values != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(this.Values);
				properties.Add("ControlValues", converter.ConvertToString(this.Values));
			}
			
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}
		
		/// <summary>
		/// Writes the suggest and description settings of an edit whatever Suggest and InputType
		/// are, so entries such as MaxItems and FilterOperator appear even for a plain edit.
		/// ItemValues and ItemDescriptions become attribute names only when they are based on
		/// attributes.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
			if (this.ItemValues != null)
			{
				if (this.ItemValues.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
				}
			}
			if (this.ItemDescriptions != null)
			{
				if (this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				{
					properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
				}
			}
			if (this.Conditions != null)
			{
				if (this.Conditions.Data.Trim().Length > 0)
					properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Answers visibility for each property that carries a visible resolver, reading the other
		/// values from propertyBag so the answer follows the values being edited. A name with no
		/// case throws WebPanelDesignerException, so every new resolver attribute needs a matching
		/// case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.DataSourceFrom_Enum dataSourceFrom;
			ATT.ControlType_Enum controlType;

			switch (propertyName)
			{
				// Data provider fields show only for a dynamic combo or list box with a
				// DataProvider source; for example, DynamicComboBox with Attributes gives false.
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					switch (controlType)
					{
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// An edit shows ItemValues when suggest is on or the input type is Descriptions.
				// Dynamic types show it unless the source is a data provider, the opposite of the
				// data provider case above.
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.Edit:
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Dont)
								return true;
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// Unlike ItemValues, suggest alone does not show descriptions on an edit; only
				// InputType Descriptions does.
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// Unlike the other cases, Suggest, InputType and DataSourceFrom are read from this
				// node's own properties here, not from propertyBag; only ControlType comes from
				// the bag.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.Edit:
							if (this.Suggest != ATT.Suggest_Enum.Dont)
								return true;
							return this.InputType == ATT.InputType_Enum.Descriptions;
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							return this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes;
					}
					return false;

				case "InputType":
				case "Suggest":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

				// Suggest tuning shows only for an Edit whose Suggest is not Dont.
				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
						return false;
					return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Dont;

				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							return true;
						case ATT.ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Dont;
					}
					return false;

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

				// The bag value is read as LanviRaControlType_Enum here, because Switch is
				// compared through that enum rather than ATT.ControlType_Enum.
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;

				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.ComboBox:
						case ATT.ControlType_Enum.ListBox:
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
						case ATT.ControlType_Enum.RadioButton:
							return true;
					}
					return false;

				// EmptyItem must be true first; after that, the same control types as in the
				// EmptyItem case apply.
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					switch (controlType)
					{
						case ATT.ControlType_Enum.ComboBox:
						case ATT.ControlType_Enum.ListBox:
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
						case ATT.ControlType_Enum.RadioButton:
							return true;
					}
					return false;

				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					switch (controlType)
					{
						case ATT.ControlType_Enum.ComboBox:
						case ATT.ControlType_Enum.ListBox:
						case ATT.ControlType_Enum.RadioButton:
							return true;
					}
					return false;

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName,  this.Path));
		}

		/// <summary>
		/// Returns true whenever a rule does not apply to the current control type or data source,
		/// and false only when a required value is missing or names no output SDT item. Null counts
		/// as missing for reference properties, and null or empty text counts as missing for check
		/// values.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.DataSourceFrom_Enum dataSourceFrom;
			ATT.ControlType_Enum controlType;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType != ATT.ControlType_Enum.CheckBox)
						return true;
					return !String.IsNullOrEmpty(value as string);

				// Example: an Edit with Suggest Dont and an InputType other than Descriptions
				// accepts null, while the same edit with suggest on rejects null.
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					switch (controlType)
					{
						case ATT.ControlType_Enum.Edit:
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.Dont)
								return value != null;
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
								return true;
							return value != null;
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
					}

					return true;

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					switch (controlType)
					{
						case ATT.ControlType_Enum.Edit:
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
								return true;
							return value != null;
						case ATT.ControlType_Enum.DynamicComboBox:
						case ATT.ControlType_Enum.DynamicListBox:
							if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
					}

					return true;

				// A null name is accepted here, and InternalValidateData reports it instead.
				// Otherwise the name must match an item at the root of the chosen provider's
				// output SDT.
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
					{
						return true;
					}

					if (value == null)
					{
						return true;
					}
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
					{
						return true;
					}

					if (value == null)
					{
						return true;
					}
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true);
			}

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Runs every check and keeps going after a failure. Each problem adds one OutputError at
		/// this node's position, and the method returns false if any error was added.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;

			if (this.ControlType == LanviRaControlType_Enum.Switch)
			{
				// A Switch needs the form root to use the Responsive generator; any other
				// generator is reported as an error.
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator != WebFormGenerators_Enum.Responsive)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			// The data provider checks cover dynamic combo and list boxes and edits with InputType
			// Descriptions, and run only when DataSourceFrom is DataProvider.
			if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
			   this.ControlType == LanviRaControlType_Enum.DynamicListBox ||
			   (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
					else
					{
						// The provider and its OutputSDT are resolved through the model; when the
						// output SDT cannot be found, one error is added and the item checks are
						// skipped.
						DataProvider dataProvider = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

						SDT dataProviderOutputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

						if (dataProviderOutputSDT == null)
						{
							output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}
						else
						{
							var dpItemValue = this.DataProviderItemValues;

							// The item values name is matched case-insensitively against the root
							// items only, and the match must be an SDTItem; for example, "id"
							// finds an item named Id.
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							else if (!(dataProviderOutputSDT.SDTStructure.Root.Items.FirstOrDefault(i => ((IStructureItem) i).Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}

							var dpItemDescription = this.DataProviderItemDescriptions;

							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							else
							{
								// Descriptions must name a root SDTItem of type CHARACTER, VARCHAR
								// or LONGVARCHAR; a numeric item yields
								// DataProviderItemDescriptionMustBeString.
								SDTItem levelItemDescription = dataProviderOutputSDT.SDTStructure.Root.Items.FirstOrDefault(i => ((IStructureItem) i).Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

								if (levelItemDescription == null)
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
								else if (levelItemDescription.Type != eDBType.CHARACTER &&
									levelItemDescription.Type != eDBType.VARCHAR &&
									levelItemDescription.Type != eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
							}
						}
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// Treats a provider or output SDT that cannot be resolved as valid, leaving those cases to
		/// InternalValidateData. Otherwise value.ToString() must resolve through the root's
		/// GetItem.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			SDT dataProviderOutputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (dataProviderOutputSDT == null)
				return true;

			return dataProviderOutputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
		}
		
		/// <summary>
		/// Null in, null out; a reference that resolves to some other object type also gives null
		/// because of the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Gets type information from the parent field: the object a variable is based on, or an
		/// attribute's KB object, cast to ITypedObject. Returns null when the parent has nothing to
		/// base on, and throws for any other kind of parent.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode variableNode = this.Parent as VariableNode;
				if (variableNode.BasedOn == null)
				{
					return null;
				}

				return KBObject.Get(this.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
			}

			if (this.Parent is AttributeNode)
			{
				AttributeNode attributeNode = this.Parent as AttributeNode;
				if (attributeNode.Attribute == null)
				{
					return null;
				}

				return attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
			}

			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Fills value for the three names that carry a default resolver and returns true even when
		/// that value is null; any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;

			switch (propertyName)
			{
				case "ItemValues":
					// Only a variable based on an attribute gets a default, which is a reference
					// to that same attribute; attribute parents and plain variables get null.
					VariableNode baseOn = this.Parent as VariableNode;
					if (baseOn != null && baseOn.IsBasedOnAttribute())
					{
						value = new BasedOnReference(baseOn.BasedOn.ObjKey);
					}
					else
					{
						value = null;
					}
					return true;
				case "DataProviderItemValues":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					if (dataProvider == null)
					{
						value = null;
					}
					else
					{
						// Example: for a parent attribute of type NUMERIC and output SDT leaves
						// Code (NUMERIC) then Name (CHARACTER), the value default is Code.
						eDBType dataType = GetDataType((BaseDesignerNode)this.Parent);

						value = GetFirstSDTItemByType(dataProvider, dataType);
					}
					return true;
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					if (dataProvider == null)
					{
						value = null;
					}
					else
					{
						// With the same SDT, the description default is Name; a VARCHAR-only SDT
						// gives null here because the type has to match CHARACTER exactly.
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					}
					return true;
			}


			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName,  this.Path));
		}

		/// <summary>
		/// Walks the output SDT's items in the order GetItems returns them and returns the name of
		/// the first leaf whose type equals type exactly. Returns null when no leaf matches or the
		/// output SDT cannot be resolved.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (outputSDT == null)
				return null;
			foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Gives the data type of the parent field, used to pick the default item values. A
		/// variable with no BasedOn yields BOOLEAN, so the default then looks for a boolean leaf; a
		/// node that is neither an attribute nor a variable throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode variableNode = (node as VariableNode);

				if (variableNode.BasedOn == null)
				{
					return eDBType.BOOLEAN;
				}
				else
				{
					return variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}
		/// <summary>
		/// Iterator that yields at most one variable, only for a dynamic combo or list box that
		/// sits inside an AdvancedFilters ancestor and takes its data from a data provider. The
		/// checks and lookups run when the result is enumerated, not when the method is called.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode var = this;
			if ((var.ControlType == LanviRaControlType_Enum.DynamicComboBox || var.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				var.GetParent<AdvancedFilters>() != null &&
				var.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{				
				SDT outputSDT = (var.DataProvider.GetKBObject(var.FormDesignerPart.Model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(var.FormDesignerPart.Model)) as SDT;
				// The provider's OutputCollection flag picks the shape: true defines the variable
				// on the whole SDT, and false defines it on the SDT level named by the root's
				// CollectionItemName.
				bool dpIsCollection = var.DataProvider.GetKBObject(var.FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection");

				Variable var2 = new Variable(varPart);

				if (dpIsCollection)
				{
					CommonHelpers.DefineVariableOnSDT(var2, outputSDT);
				}
				else
				{
					string str = (string) (outputSDT.SDTStructure.Root.CollectionItemName);
					CommonHelpers.DefineVariableOnSDTLevel(var2, outputSDT, str);
				}

				// The name DataProviderSdtItem ties this variable to the VariableDef attribute
				// declared on the class.
				yield return new FormVariable(var2, "DataProviderSdtItem");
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
