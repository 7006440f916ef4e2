/*
 * Holds the settings of one form control (edit, check box, combo box, list box, radio button,
 * switch, and the dynamic combo and list boxes) in a designer node that sits under a variable or
 * attribute node. Every property reads and writes the node's property bag by its own name. The
 * resolver attributes on the properties route the designer to IsVisibleProperty, IsValid and
 * GetDefaultValue, and each of these switches on the property name. GetControlInfoProperties
 * flattens the settings into a dictionary of output keys, using one helper per ControlType.
 * InternalValidateData checks controls fed by a data provider against that provider's output SDT.
 * GetVariables yields one extra form variable for dynamic controls inside AdvancedFilters that
 * read from a data provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.IO;

using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Clients;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Errors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.Common.Services;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Language.Constraints;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Navigator.Selection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Architecture.Common.EntityList;
using Artech.Architecture.Language.Constants;
using Artech.Genexus.Common.CustomTypes.Location;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts.LocationAndRule;
using Artech.Genexus.Common.Parts.SDT.Location;
using Artech.Genexus.Common.Parts.SDT.Restrictions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.UI.Framework.Composition.Base;
using Artech.UI.Framework.Services;
using Artech.UI.Framework.UI.Menus;
using Artech.UI.Framework.UI.PlugInsTypes.HelperPanel;
using Artech.UI.Framework.UI.Infragistics;
using Artech.UI.Framework.UI.Windows;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Common.Services;
using Artech.Genexus.Common.Parts.Event;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using LanviRa.Utils.Io.OperatingSystem;
using Jalnora.SELDAZO.Common.Collections;
using SDT = Artech.Genexus.Common.Objects.SDT;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common.UI.Editors;
using AttributeExpression = Jalnora.SELDAZO.ObjectDesigner.Expressions.AttributeExpression;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.Platforms.V17 ;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef key "DataProviderSdtItem" is the same key GetVariables passes to
	/// FormVariable, so the variable it yields is named by the pattern DP_SDT_ITEM_{InternalName};
	/// renaming either side separates them.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.SSLOnly, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Drives almost every other property: most visibility, validity and export rules branch on
		/// it. The visibility code reads it both as LanviRaControlType_Enum and as
		/// ATT.ControlType_Enum, so the members compared across the two enums must keep matching
		/// numeric values. The default is given with the ATT enum.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info"), Description(""), DefaultValue(Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}


		/// <summary>
		/// Visible only for Edit. Any value other than No turns on the suggest-related properties
		/// (SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems, ItemValues). It is
		/// exported as "EditAutocomplete" with its integer value.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.No)]
		public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Exported for every control type that GetControlInfoProperties handles, except Switch.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DefaultValue(false)]
		public Boolean NotifyContextChange
		{
			get { return GetPropertyValue<Boolean>("NotifyContextChange"); }
			set { this.SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Visible only for Edit. The value Descriptions makes ItemValues and ItemDescriptions
		/// visible and required on an Edit, and it also brings the Edit under the data-provider
		/// checks in InternalValidateData.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for DynamicComboBox and DynamicListBox. Attributes selects the ItemValues,
		/// ItemDescriptions, Conditions and InstantiatedAttributes group. DataProvider selects the
		/// DataProvider, Parameters and DataProviderItem* group.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The reference is restricted to data provider objects. Its "OutputSDT" property names the
		/// SDT whose root items are used to validate and default DataProviderItemValues and
		/// DataProviderItemDescriptions. The reference object itself, not its name, is put in the
		/// exported dictionary.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.DataProvider))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider");}
			set { this.SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Visible with the data-provider group. Its Data is exported as "DataProviderParameters"
		/// for dynamic controls when it is not null.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}
		/// <summary>
		/// The "OnParentChange" default resolver makes GetDefaultValue fill this with the attribute
		/// of a parent variable based on an attribute. It is exported as an attribute name only
		/// when BasedOn is Attribute. The name is looked up through KBObject.Get on the model.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required on an Edit only when InputType is Descriptions, unlike ItemValues, which is
		/// also required when suggest is on. Exported as "ControlItemDescription" under the same
		/// Attribute-only rule as ItemValues.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}		
			
		/// <summary>
		/// Holds the name of a field in the data provider's output SDT. Its default is the first
		/// leaf item whose type equals the parent variable's or attribute's type. IsValid checks
		/// that the name exists, and InternalValidateData requires it to be non-empty.
		/// </summary>
		[Description("ItemValues")]
		[NodePropertyDefinition, Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Holds the name of an output SDT field used as item text. Its default is the first
		/// CHARACTER leaf. InternalValidateData accepts only CHARACTER, VARCHAR or LONGVARCHAR
		/// fields. It is exported as "DPItemDescriptionFieldSpecifier" whenever it is not null,
		/// even if empty.
		/// </summary>
		[Description("ItemDescriptions")]
		[NodePropertyDefinition, Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. Exported as "ControlSortDescription" for Edit and both dynamic
		/// controls, whatever the suggest setting.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public  Boolean SortDescriptions
		{
			get { return GetPropertyValue<Boolean>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}
        
        /// <summary>
        /// Exported as an integer for Edit and both dynamic controls, although it is visible only
        /// for an Edit with suggest on.
        /// </summary>
        [NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Exported for Edit and DynamicListBox, but not for DynamicComboBox.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Defaults to 5. Exported as "MaxItems" only for Edit controls.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Visible for the static and dynamic combo and list boxes and for radio buttons. Exported
		/// as "AddEmptyItem" for each of these.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Visible only while EmptyItem is true. Static combo boxes, list boxes and radio buttons
		/// export it only when EmptyItem is true. The dynamic controls always export it.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Visible only for CheckBox, and exported only when it is not null.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Applies only to Switch. Unlike CheckedValue, it is serialized into the
		/// "WebUserControlProperties" XML fragment rather than exported as a key of its own.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// For a CheckBox, IsValid rejects null or empty values. Both check values are exported as
		/// they are, even when null.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Visible only for RadioButton. Exported as the integer "ControlDirection".
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get	{ return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set	{ this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Its Data is exported as "ControlWhere". Edit and DynamicListBox skip it when Data is
		/// blank after trimming, while DynamicComboBox adds it whenever the object exists.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}
		
		/// <summary>
		/// Its Data is exported as "ControlRestrictedBy" for Edit and both dynamic controls when it
		/// is not null.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}
		/// <summary>
		/// Visible for ComboBox, ListBox and RadioButton. It is exported as "ControlValues" after
		/// conversion to a string through the TypeConverter registered for its runtime type.
		/// </summary>
		[NodePropertyDefinition, Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Dispatches on ControlType to one helper, and each helper only adds entries to the
		/// caller's dictionary. Because they use Dictionary.Add, the dictionary must not already
		/// contain any key the chosen helper writes, or Add throws ArgumentException. A control
		/// type without a case adds nothing.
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

		/// <summary>
		/// Unlike the other helpers, this writes ControlType as the string "Switch" rather than the
		/// integer enum value. If both values are empty, only ControlType is added. Otherwise each
		/// non-empty value is appended as one fragment inside a &lt;Properties&gt; element. For
		/// example, checked "Y" with an empty unchecked value gives "&lt;Properties&gt;" plus the
		/// CheckedValue fragment plus "&lt;/Properties&gt;".
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");
			if (string.IsNullOrEmpty(this.SwitchCheckedValue) && string.IsNullOrEmpty(this.SwitchUncheckedValue))
			{ return; }

			System.Text.StringBuilder propertiesString = new System.Text.StringBuilder();
			propertiesString.Append("<Properties>");

			if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
			{
				propertiesString.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
			}
			if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
			{
				propertiesString.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
			}
			propertiesString.Append("</Properties>");
			properties.Add("WebUserControlProperties", propertiesString.ToString());
		}

		/// <summary>
		/// Writes the same keys as SetComboBoxControlInfo. EmptyItemText is written only when
		/// EmptyItem is true, and ControlValues only when Values is set.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)			
				properties.Add("EmptyItemText", this.EmptyItemText);
			if (this.Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// Writes DataSourceFrom as the text "Attributes" or "DataProvider". Any other enum value
		/// adds no DataSourceFrom key. Both the attribute group and the data-provider group are
		/// exported whenever their values are set, whichever source is selected. Item attributes
		/// become names through KBObject.Get, so the referenced keys must resolve in the model.
		/// DataProviderItem* strings are added whenever they are not null, even if empty.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			if (this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);
			if(this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Matches SetDynamicListBoxControlInfo with two differences: Conditions is added whenever
		/// it is not null, without the blank check, and CaseSensitive is not written.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			if (this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
			if(this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);
			if(this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// A static combo box exports only its type, context notification, the empty-item settings
		/// and its fixed Values. The item attributes and suggest settings are not used.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			if (this.Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// CheckedValue and UncheckValue are always added, even when null, while ControlTitle is
		/// added only when it is not null.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
		}

		/// <summary>
		/// Writes the same keys as the combo box helper, plus "ControlDirection" from
		/// RadioDirection.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			if(this.Values != null)
				properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// Exports all suggest-related settings (sort, filter operator, case sensitivity, max
		/// items) whatever the Suggest value. Suggest itself goes out as "EditAutocomplete", so the
		/// consumer decides whether they apply. Item values and descriptions are added only when
		/// they are attribute-based.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);
			if (this.Conditions != null && !System.String.IsNullOrEmpty(this.Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);
			if(this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("MaxItems", this.SuggestMaxItems);
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
		}

		#region Node's validation and visibility rules

		/// <summary>
		/// The designer calls this for each property whose BaseDesignerNodeVisibleResolver
		/// attribute names it. Most cases read the pending values from propertyBag. Every property
		/// with a visibility resolver needs a case here, because an unknown name throws
		/// WebPanelDesignerException carrying the name and this node's Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			Genexus.Common.Properties.ATT.ControlType_Enum controlType;
			Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				// Suggest and InputType only make sense for an Edit.
				case "Suggest" :
				case "InputType" :
				return  ((LanviRaControlType_Enum) propertyBag.GetPropertyValue("ControlType")) ==
				        LanviRaControlType_Enum.Edit;
				// This case reads ControlType from the bag but reads DataSourceFrom, Suggest and
				// InputType from this node's stored values. For example, a DynamicComboBox with
				// Attributes gives true, a ComboBox gives false, and an Edit with Suggest No and
				// InputType Values gives false.
				case "InstantiatedAttributes" :  
				case "Conditions" :  
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					if ((controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox || controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						&& this.DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
						return true;
					if (controlType != Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return false;
					return this.Suggest != Genexus.Common.Properties.ATT.Suggest_Enum.No
						|| this.InputType == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				
				// The data source choice exists only for the two dynamic controls.
				case "DataSourceFrom" :
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					return controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox ||
					               controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox; 
					
				// On an Edit, ItemValues is visible when suggest is on or InputType is
				// Descriptions. On a dynamic control it is visible unless the source is
				// DataProvider. Every other type hides it.
				case "ItemValues" : 
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No
							|| propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox || controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				
				// On an Edit, ItemDescriptions depends only on InputType being Descriptions;
				// suggest alone does not show it.
				case "ItemDescriptions" :
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox || controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
					return false;
								
				// The four data-provider properties are shown together, and only for a dynamic
				// control whose source is DataProvider.
				case "DataProvider" :
				case "Parameters" :
				case "DataProviderItemValues" : 
				case "DataProviderItemDescriptions" : 
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox
						       || controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox)
					       &&
					       dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				
				// Visible for both dynamic controls regardless of source, and for an Edit only
				// when Suggest is not No.
				case "SortDescriptions" :
					return ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.DynamicListBox
					        	|| (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.DynamicComboBox
					        	||  ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.Edit
					        	    	&& propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No));

				// CaseSensitive and FilterOperator are visible only for an Edit with suggest on,
				// even though the dynamic helpers also export them.
				case "CaseSensitive" : 
					return ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.Edit
						        	&& propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No);
				
				case "FilterOperator" :				
					return ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.Edit
						        	&& propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No);
				
				// Evaluates to true only for an Edit whose Suggest is not No; both sides of the OR
				// test the same condition.
				case "SuggestMaxItems" : 
					return ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.Edit &&
					       propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No
					        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.Edit
					        	&& propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No);
				
				// The empty item applies to the five list-style controls. Edit, CheckBox and
				// Switch are excluded.
				case "EmptyItem" :
					return ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.ComboBox
						        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.DynamicComboBox
						        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.ListBox
						        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.DynamicListBox
						        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.RadioButton);
				
				// Same set of control types as EmptyItem, and additionally the bag's EmptyItem
				// must be true. Turning EmptyItem off hides the text.
				case "EmptyItemText" : 
                    return ((LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.ComboBox
		    		        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType")== LanviRaControlType_Enum.DynamicComboBox
		    		        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.ListBox
		    		        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.DynamicListBox
		    		        || (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.RadioButton)
		    		        && propertyBag.GetPropertyValue<bool>("EmptyItem");

				case "ControlTitle" : 
					return (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.CheckBox;
				
				case "CheckedValue" : 
				case "UncheckValue" : 
					return (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.CheckBox;
				
				case "RadioDirection" : 
					return (LanviRaControlType_Enum)propertyBag.GetPropertyValue("ControlType") == LanviRaControlType_Enum.RadioButton;

				// Fixed Values apply only to the static list controls; dynamic ones take their
				// items from attributes or a data provider.
				case "Values" : 
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					return controlType == Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox
						|| controlType == Genexus.Common.Properties.ATT.ControlType_Enum.ListBox
						|| controlType == Genexus.Common.Properties.ATT.ControlType_Enum.RadioButton;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
				// Any property with a visibility resolver that is not handled above ends up here
				// and throws.
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented,propertyName,this.Path));

			}
		}		

		/// <summary>
		/// The designer calls this with the candidate value of the property named in a
		/// BaseDesignerNodeValidResolver attribute. Each case returns true whenever the property
		/// does not apply to the current settings, so only relevant properties can be rejected.
		/// Unknown names throw.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			Genexus.Common.Properties.ATT.ControlType_Enum controlType;
			Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				// Check values are required only for a CheckBox. The value is read through "as
				// string", so a non-string value counts as empty and is rejected.
				case "CheckedValue": 
				case "UncheckValue": 
					if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType") != Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox)
						return true;
					return !String.IsNullOrEmpty(value as string);

				// For example, an Edit with Suggest No and InputType Values accepts null. A
				// DynamicComboBox with source Attributes rejects null. The same combo box with
				// source DataProvider accepts anything, because the item comes from the provider
				// instead.
				case "ItemValues": 
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No
							|| propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox || controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value != null;
					return true;
				
				// Same shape as ItemValues, except that an Edit needs a description only when
				// InputType is Descriptions.
				case "ItemDescriptions": 
					controlType = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicComboBox || controlType == Genexus.Common.Properties.ATT.ControlType_Enum.DynamicListBox)
						return dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value != null;
					return true;
					
				// A value is checked only when the source is DataProvider and a value is given;
				// null is left for InternalValidateData to report. A missing or non-provider
				// reference resolves to null and is accepted by SDTDataProviderContainsItem.
				case "DataProviderItemValues": 
					if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false);

				// Same existence check as DataProviderItemValues. The character-type rule for
				// descriptions is enforced later, in InternalValidateData.
				case "DataProviderItemDescriptions": 
					if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true);
			
				// Any property with a validity resolver that is not handled above throws here.
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Adds each problem to output as a ValidationError positioned at this node. Fatal
		/// problems, such as a missing provider, missing output SDT or bad description field,
		/// return false at once. A bad item value only clears success, so its error and a
		/// description error can both be reported in one run.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool success = true;
			string dpItemValue, dpItemDescription;

			// Switch controls are accepted only when the root WebFormNode uses the NEXTGENERATION
			// web form generator.
			if(ControlType == LanviRaControlType_Enum.Switch && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.NEXTGENERATION )
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.ValidationError, new FormDesignerPosition(this)));
				success = false;
			}

			// The data-provider checks cover both dynamic controls and an Edit with InputType
			// Descriptions, and apply only when DataSourceFrom is DataProvider.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox
				|| ControlType == LanviRaControlType_Enum.DynamicListBox
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
			{
				if ( DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				{
					// Without a provider nothing else can be resolved, so validation stops here.
					if (this.DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty,
												   MessageLevel.ValidationError, new FormDesignerPosition(this)));
						return false;
					}

					// The output SDT is found through the provider's "OutputSDT" reference
					// property, resolved against the provider's own model.
					Genexus.Common.Objects.DataProvider dataProvider = this.DataProvider.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
					Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as Genexus.Common.Objects.SDT;
					if (sdt == null)
					{
						output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name),
												   MessageLevel.ValidationError, new FormDesignerPosition(this)));
						return false;
					}

					// The item value must name a direct child of the SDT root, compared
					// case-insensitively. An empty name and an unknown name are both reported, but
					// the description checks still run.
					dpItemValue = this.DataProviderItemValues;
					if (String.IsNullOrEmpty(dpItemValue))
					{
						output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.ValidationError, new FormDesignerPosition(this)));
						success = false;
					}
					else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
					{
						// This error is also raised when the matching root entry exists but is not
						// an SDTItem.
						output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.ValidationError, new FormDesignerPosition(this)));
						success = false;
					}

					// A missing description field ends validation, because its type cannot be
					// checked.
					dpItemDescription = this.DataProviderItemDescriptions;
					if (String.IsNullOrEmpty(dpItemDescription))
					{
						output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.ValidationError, new FormDesignerPosition(this)));
						return false;
					}

					// The description lookup uses the same case-insensitive, root-level search as
					// the item value.
					SDTItem sdtItemInDP = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
					if (sdtItemInDP == null)
					{
						output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.ValidationError, new FormDesignerPosition(this)));
						return false;
					}
					// Descriptions must be text. For example, a field of type NUMERIC is rejected
					// here even though it exists in the SDT.
					if (sdtItemInDP.Type != eDBType.CHARACTER && sdtItemInDP.Type != eDBType.VARCHAR && sdtItemInDP.Type != eDBType.LONGVARCHAR)
					{
						output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.ValidationError, new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			// Reaching this point with success still true means no error was recorded above.
			return success;
		}

		/// <summary>
		/// A null provider counts as containing the item, so validation passes while no provider is
		/// chosen. Otherwise the value's string form is looked up with GetItem on the root of the
		/// provider's output SDT.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			return ((Genexus.Common.Objects.SDT)dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model)).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null both for a null reference and for a reference that resolves to something
		/// other than a DataProvider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
		{
			return objectReference == null ? null : objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Finds the typed object behind the control from the parent node. For a VariableNode that
		/// is the object its BasedOn key points to; for an AttributeNode it is the attribute.
		/// Either returns null when the parent has no base. Any other parent throws.
		/// </summary>
		public Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if (((VariableNode)this.Parent).BasedOn == null)
					return null;
				return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as Genexus.Common.ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute == null)
					return null;
				return ((AttributeNode)this.Parent).Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.ITypedObject;
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		#endregion

		#region INodeGetDefaultValue Memebers

		/// <summary>
		/// Returns true for every handled name, and value may still be null when no default can be
		/// found. The ItemValues default is a reference to the attribute behind a parent variable
		/// based on an attribute, and null otherwise. Unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;

			switch (propertyName)
			{
				case "ItemValues" :					
					{
						VariableNode node = this.Parent as VariableNode;
						if (node != null && node.IsBasedOnAttribute())
						{
							value = new BasedOnReference(node.BasedOn.ObjKey);
						}
						else
							value = null;
						return true;
					}
				// The default item value is the first leaf output field whose type equals the
				// parent's data type. For example, for a parent of type NUMERIC it is the first
				// NUMERIC leaf.
				case "DataProviderItemValues":
					{
						dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
						}
						return true;
					}
				// Only CHARACTER leaves are picked as the default description, although validation
				// also accepts VARCHAR and LONGVARCHAR.
				case "DataProviderItemDescriptions":
					{
						dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
						}
						return true;
					}
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Walks the SDTItem entries of the output SDT root in the order GetItems returns them,
		/// skipping non-leaf items and other types. For example, with items Id (NUMERIC) and Name
		/// (CHARACTER) and type CHARACTER, it returns "Name". It returns null when no item matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			object value;
			foreach (SDTItem sdtItem in ((Genexus.Common.Objects.SDT)dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model)).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (!sdtItem.IsLeafItem)
				{
					continue;
				}
				if (sdtItem.Type != type)
				{
					continue;
				}
				value = sdtItem.Name;
				return value;
			}
			return null;
		}

		/// <summary>
		/// An attribute node gives its attribute's type. A variable node gives the type of the
		/// object it is based on, or NUMERIC when it has no base. Any other node type throws, so
		/// the caller's parent must be one of these two.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			VariableNode variable;
			if (node is AttributeNode)
			{
				return ((Attribute)((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model)).Type;
			}
			if (!(node is VariableNode))
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
			variable = (VariableNode)node;
			if (variable.BasedOn != null)
			{
				return ((ITypedObject)variable.BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			}
			return eDBType.NUMERIC;
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Because this is an iterator, nothing runs until the result is enumerated. It yields no
		/// variable unless the control is a dynamic combo or list box, has an AdvancedFilters
		/// ancestor and takes its items from a data provider. In that case it yields exactly one.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode controlInfo = this;

			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
			{
				yield break;
			}
			if ((GetParent<AdvancedFilters>() == null) || (controlInfo.DataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider))
			{
				yield break;
			}

			SDT DataProviderOutput = controlInfo.DataProvider.GetKBObject(FormDesignerPart.Model).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			// The provider's OutputCollection flag decides how the variable is typed. When it is
			// set, the variable is defined on the whole output SDT. Otherwise it is defined on the
			// SDT level named by the root's CollectionItemName.
			bool outputCollection = controlInfo.DataProvider.GetKBObject(FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection");
			Variable variable = new Variable(varPart);
			if (outputCollection)
			{
				CommonHelpers.DefineVariableOnSDT(variable, DataProviderOutput);
			}
			else
			{
				string collectionItemName = DataProviderOutput.SDTStructure.Root.CollectionItemName;
				CommonHelpers.DefineVariableOnSDTLevel(variable, DataProviderOutput, collectionItemName);
			}
			// The key "DataProviderSdtItem" ties this variable to the VariableDef attribute on the
			// class.
			yield return new FormVariable(variable, "DataProviderSdtItem");
		}

		#endregion

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
