/*
 * Holds the control settings for one form node whose parent is an attribute or variable node, and
 * turns them into generator properties, designer visibility, validation and default values. Each
 * property is stored by name through GetPropertyValue and SetPropertyValue. The resolver
 * attributes list the properties a rule depends on, and IsVisibleProperty, IsValid and
 * GetDefaultValue then answer for a given property name. Those three read the pending values from
 * the supplied property bag. GetControlInfoProperties branches on ControlType to fill a
 * dictionary, InternalValidateData checks the Data Provider setup, and GetVariables may yield one
 * variable typed on the provider's output SDT. References are always resolved against
 * FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using DataProvider = Artech.Genexus.Common.Objects.DataProvider;
using SDT         = Artech.Genexus.Common.Objects.SDT;
using ControlType_Enum = Artech.Genexus.Common.Properties.ATT.ControlType_Enum;
using Suggest_Enum = Artech.Genexus.Common.Properties.ATT.Suggest_Enum;
using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;
using DataSourceFrom_Enum = Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum;
using FilterOperator_Enum = Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum;
using RadioDirection_Enum = Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Attribute, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// The other properties depend on this one: their resolver attributes name it, and the
		/// resolvers read it back from the bag. The string key passed to GetPropertyValue and
		/// SetPropertyValue must match the property name, because the bag is looked up by that
		/// name.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ControlType_Enum.Edit)]
		[Category("Control Info")]
		[Description("")]
		public LanviRaControlType_Enum ControlType 
		{
			 get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			 set { SetPropertyValue("ControlType", value); }
		}
		/// <summary>
		/// Shown only for Edit controls. Any value other than No makes SuggestMaxItems,
		/// CaseSensitive, FilterOperator, ItemValues, SortDescriptions and Conditions visible, and
		/// SetEditControlInfo writes it as the integer "EditAutocomplete".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Suggest_Enum.No)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Suggest_Enum Suggest 
		{
			 get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
			 set { SetPropertyValue("Suggest", value); }
		}
		/// <summary>
		/// Every Set*ControlInfo method writes this flag except SetSwitchControlInfo.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}
		/// <summary>
		/// Has no DefaultValue attribute and is shown only for Edit. The Descriptions value makes
		/// ItemDescriptions visible, and it also makes ItemValues and ItemDescriptions required in
		/// IsValid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public InputType_Enum InputType 
		{
			 get { return GetPropertyValue<InputType_Enum>("InputType"); }
			 set { SetPropertyValue("InputType", value); }
		}
		/// <summary>
		/// Shown only for dynamic combo and list boxes. Attributes selects the attribute-based
		/// properties (ItemValues, ItemDescriptions, Conditions). DataProvider selects
		/// DataProvider, Parameters and the two DataProvider item field names.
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
		/// <summary>
		/// A reference that is resolved against FormDesignerPart.Model when needed. The OutputSDT
		/// property of the provider it points to is the structure that the DataProvider item names
		/// are checked against and defaulted from.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider 
		{
			 get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			 set { SetPropertyValue("DataProvider", value); }
		}
		/// <summary>
		/// Only its Data text is passed on, as "DataProviderParameters", by the dynamic combo and
		/// list box setters.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters 
		{
			 get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			 set { SetPropertyValue("Parameters", value); }
		}
		/// <summary>
		/// Defaulted through GetDefaultValue when the parent changes: a parent variable that is
		/// based on an attribute gives a reference to that same object key. A value is emitted only
		/// when BasedOn is Attribute, and the name of the resolved object is written.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues 
		{
			 get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			 set { SetPropertyValue("ItemValues", value); }
		}
		/// <summary>
		/// No default resolver. As with ItemValues, only attribute-based references are emitted, as
		/// the resolved object's name under "ControlItemDescription".
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions 
		{
			 get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); }
			 set { SetPropertyValue("ItemDescriptions", value); }
		}
		/// <summary>
		/// Holds the name of a field in the Data Provider's output SDT. Its default is the first
		/// leaf item whose type equals the parent node's data type.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues 
		{
			 get { return GetPropertyValue<string>("DataProviderItemValues"); }
			 set { SetPropertyValue("DataProviderItemValues", value); }
		}
		/// <summary>
		/// Holds the name of an output SDT field. The default is the first leaf VARCHAR item, and
		/// InternalValidateData accepts only VARCHAR, LONGVARCHAR or CHARACTER fields.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions 
		{
			 get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			 set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		/// <summary>
		/// Defaults to true. It is visible for dynamic combo and list boxes and for Edit with
		/// suggest, and is emitted as "ControlSortDescription".
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool SortDescriptions 
		{
			 get { return GetPropertyValue<bool>("SortDescriptions"); }
			 set { SetPropertyValue("SortDescriptions", value); }
		}
		/// <summary>
		/// Visibility requires Edit with suggest. The dynamic combo and list box setters still
		/// write it as an integer, whatever its visibility.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public FilterOperator_Enum FilterOperator 
		{
			 get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			 set { SetPropertyValue("FilterOperator", value); }
		}
		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive 
		{
			 get { return GetPropertyValue<bool>("CaseSensitive"); }
			 set { SetPropertyValue("CaseSensitive", value); }
		}
		/// <summary>
		/// Defaults to 5 and is emitted as "MaxItems" only by SetEditControlInfo.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems 
		{
			 get { return GetPropertyValue<int>("SuggestMaxItems"); }
			 set { SetPropertyValue("SuggestMaxItems", value); }
		}
		/// <summary>
		/// Emitted as "AddEmptyItem" by the combo, list box, radio button and dynamic setters. It
		/// is visible for exactly those five control types.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem 
		{
			 get { return GetPropertyValue<bool>("EmptyItem"); }
			 set { SetPropertyValue("EmptyItem", value); }
		}
		/// <summary>
		/// The combo, list box and radio button setters write this only when EmptyItem is true. The
		/// dynamic setters always write it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		public string EmptyItemText 
		{
			 get { return GetPropertyValue<string>("EmptyItemText"); }
			 set { SetPropertyValue("EmptyItemText", value); }
		}
		/// <summary>
		/// Shown only for CheckBox. SetCheckBoxControlInfo skips it when it is null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle 
		{
			 get { return GetPropertyValue<string>("ControlTitle"); }
			 set { SetPropertyValue("ControlTitle", value); }
		}
		/// <summary>
		/// Used only by Switch controls, where it is packed into the WebUserControlProperties XML
		/// as "CheckedValue".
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
		[Description("Unchecked Value")]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue 
		{
			 get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			 set { SetPropertyValue("SwitchUncheckedValue", value); }
		}
		/// <summary>
		/// When ControlType is CheckBox, IsValid rejects a null or empty value.
		/// SetCheckBoxControlInfo writes it as "ControlCheckValue" even when it is null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue 
		{
			 get { return GetPropertyValue<string>("CheckedValue"); }
			 set { SetPropertyValue("CheckedValue", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue 
		{
			 get { return GetPropertyValue<string>("UncheckValue"); }
			 set { SetPropertyValue("UncheckValue", value); }
		}
		/// <summary>
		/// Emitted as the integer "ControlDirection" and shown only for RadioButton.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public RadioDirection_Enum RadioDirection 
		{
			 get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			 set { SetPropertyValue("RadioDirection", value); }
		}
		/// <summary>
		/// Its Data text becomes "ControlWhere". Some setters skip blank text and others do not
		/// (see below).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ConditionType Conditions 
		{
			 get { return GetPropertyValue<ConditionType>("Conditions"); }
			 set { SetPropertyValue("Conditions", value); }
		}
		/// <summary>
		/// Its Data text becomes "ControlRestrictedBy" whenever the property is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes 
		{
			 get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			 set { SetPropertyValue("InstantiatedAttributes", value); }
		}
		/// <summary>
		/// Serialized through its TypeDescriptor converter into "ControlValues" for ComboBox,
		/// ListBox and RadioButton.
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
		/// Fills a caller-supplied dictionary with generator property names for the current
		/// ControlType. Every setter uses Add, so a key already in the dictionary throws
		/// ArgumentException; pass a dictionary without these keys. A ControlType with no case here
		/// adds nothing.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch(ControlType)
			{
				case LanviRaControlType_Enum.Edit: SetEditControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.CheckBox: SetCheckBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.ComboBox: SetComboBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.DynamicComboBox: SetDynamicComboBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.DynamicListBox: SetDynamicListBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.ListBox: SetListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.RadioButton: SetRadioButtonControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.Switch: SetSwitchControlInfo(ref properties);
					break;

			}
		}
		/// <summary>
		/// Switch is the only type that writes ControlType as the string "Switch" rather than its
		/// integer value.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// The XML block is added only when at least one value is non-empty. For example,
			// checked "Y" with an empty unchecked value gives <Properties>, one CheckedValue
			// entry, then </Properties>.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
					builder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
					builder.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				builder.Append("</Properties>");
				properties.Add("WebUserControlProperties", builder.ToString());
			}
		}

		/// <summary>
		/// Writes the same keys in the same way as SetComboBoxControlInfo.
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
				// GetConverter returns the converter for the runtime type of Values, so that
				// type's converter decides the string format.
				var typeDescriptor = System.ComponentModel.TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", typeDescriptor.ConvertToString(Values));
			}
		}

		/// <summary>
		/// Writes the keys for both source modes whenever their values are non-null, not only those
		/// matching DataSourceFrom, together with the suggest-style options.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			// Only the two known enum values produce a "DataSourceFrom" entry; any other value
			// leaves the key out.
			if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// KBObject.Get resolves the stored object key so that the attribute's name, not its
			// key, goes to the generator.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// Blank or whitespace-only conditions are skipped here. The Trim call expects Data to
			// be non-null.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			// Added whenever the value is non-null, so an empty string is still passed on.
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			// These keys are always added. EmptyItemText is included even when EmptyItem is false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes the same keys as SetDynamicListBoxControlInfo except CaseSensitive.
		/// "ControlWhere" is added whenever Conditions is non-null, even if its text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
				
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int) ControlType);

			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				var typeDescriptor = System.ComponentModel.TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", typeDescriptor.ConvertToString(Values));
			}

		}
		/// <summary>
		/// Both check values are added even when null. ControlTitle is the only optional key.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes the static Values list, the direction and the empty-item settings, in the same
		/// shape as the combo and list box setters.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			if (Values != null)
			{
				var typeDescriptor = System.ComponentModel.TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", typeDescriptor.ConvertToString(Values));
			}

			properties.Add("ControlDirection", (int) RadioDirection);

			properties.Add("NotifyContextChange", NotifyContextChange);

			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// The suggest-related keys are written whether or not Suggest is enabled. Suggest itself
		/// goes out as the integer "EditAutocomplete".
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

			// Conditions with blank or whitespace-only text produce no "ControlWhere" entry.
			if (Conditions != null)
			{
				if (!string.IsNullOrEmpty(Conditions.Data.Trim()))
					properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Answers visibility for each property that has a visible resolver. Values come from the
		/// bag, so visibility follows unsaved edits in the property grid. A name with no case
		/// reaches the throw at the end, so any new property given BaseDesignerNodeVisibleResolver
		/// needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					// The bag value is read as the GeneXus ControlType_Enum, while the property is
					// LanviRaControlType_Enum; the cases below rely on the two enums sharing
					// values for these members.
					ControlType_Enum dataProviderType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					DataSourceFrom_Enum dataProviderSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (dataProviderType == ControlType_Enum.DynamicComboBox
						|| dataProviderType == ControlType_Enum.DynamicListBox)
						return dataProviderSource == DataSourceFrom_Enum.DataProvider;
					return false;

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				case "SuggestMaxItems":
				case "CaseSensitive":
				case "FilterOperator":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
						&& propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No;

				// Edit shows item descriptions only for InputType Descriptions. Dynamic controls
				// show them unless the source is DataProvider, which uses
				// DataProviderItemDescriptions instead.
				case "ItemDescriptions":
					DataSourceFrom_Enum itemDescriptionsSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					ControlType_Enum itemDescriptionsType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					switch (itemDescriptionsType)
					{
						case ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
						case ControlType_Enum.DynamicComboBox:
						case ControlType_Enum.DynamicListBox:
							return itemDescriptionsSource != DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// Edit shows item values when suggest is on or InputType is Descriptions. Dynamic
				// controls show them only for a non-DataProvider source.
				case "ItemValues":
					DataSourceFrom_Enum itemValuesSource = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					ControlType_Enum itemValuesType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					switch (itemValuesType)
					{
						case ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No
								|| propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
						case ControlType_Enum.DynamicComboBox:
						case ControlType_Enum.DynamicListBox:
							return itemValuesSource != DataSourceFrom_Enum.DataProvider;
					}
					return false;

				// Dynamic controls always show sorting. Edit shows it only with suggest, and other
				// types never show it.
				case "SortDescriptions":
					ControlType_Enum sortType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (sortType == ControlType_Enum.DynamicComboBox
						|| sortType == ControlType_Enum.DynamicListBox)
						return true;
					if (sortType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No;
					return false;

				case "InputType":
				case "Suggest":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// Switch exists only in LanviRaControlType_Enum, so this check reads the
					// value as that type.
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				// Unlike the other cases, DataSourceFrom, Suggest and InputType are read from this
				// node's own stored properties rather than from the bag. Only ControlType comes
				// from the bag.
				case "Conditions":
				case "InstantiatedAttributes":
					ControlType_Enum conditionsType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if ((conditionsType == ControlType_Enum.DynamicComboBox
						|| conditionsType == ControlType_Enum.DynamicListBox)
						&& DataSourceFrom == DataSourceFrom_Enum.Attributes)
						return true;
					if (conditionsType == ControlType_Enum.Edit)
						return Suggest != Suggest_Enum.No || InputType == InputType_Enum.Descriptions;
					return false;

				case "EmptyItem":
					ControlType_Enum emptyItemType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return emptyItemType == ControlType_Enum.DynamicComboBox
						|| emptyItemType == ControlType_Enum.DynamicListBox
						|| emptyItemType == ControlType_Enum.ComboBox
						|| emptyItemType == ControlType_Enum.ListBox
						|| emptyItemType == ControlType_Enum.RadioButton;

				// The EmptyItem flag in the bag is checked first. After that the same five control
				// types as EmptyItem apply.
				case "EmptyItemText":
					ControlType_Enum emptyItemTextType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
						return false;
					return emptyItemTextType == ControlType_Enum.DynamicComboBox
						|| emptyItemTextType == ControlType_Enum.DynamicListBox
						|| emptyItemTextType == ControlType_Enum.ComboBox
						|| emptyItemTextType == ControlType_Enum.ListBox
						|| emptyItemTextType == ControlType_Enum.RadioButton;

				case "Values":
					ControlType_Enum valuesType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return valuesType == ControlType_Enum.ComboBox
						|| valuesType == ControlType_Enum.ListBox
						|| valuesType == ControlType_Enum.RadioButton;

				case "DataSourceFrom":
					ControlType_Enum DSType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return DSType == ControlType_Enum.DynamicComboBox
						|| DSType == ControlType_Enum.DynamicListBox;
			}
			// Reached only for property names that no case handles. The message includes the name
			// and this node's Path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Checks a proposed value for one property, using the bag for the others. A property that
		/// does not apply to the current control type returns true, so hidden properties never
		/// block an edit. Unknown names throw.
		/// </summary>
		public bool IsValid (string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value) 
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
						return !string.IsNullOrEmpty(value as string);
					return true;
				// For example, DynamicListBox with source Attributes and a null value returns
				// false. The same control with source DataProvider returns true, because the
				// DataProvider item fields are used instead.
				case "ItemValues":
					var controlType1 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					var dataSourceFrom1 = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType1 == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No
							|| propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (controlType1 == ControlType_Enum.DynamicComboBox
						|| controlType1 == ControlType_Enum.DynamicListBox)
						return dataSourceFrom1 == DataSourceFrom_Enum.DataProvider || value != null;
					return true;
				// Edit requires a value only for InputType Descriptions; suggest alone does not
				// make descriptions required here.
				case "ItemDescriptions":
					var controlType2 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					var dataSourceFrom2 = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType2 == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
							return value != null;
						return true;
					}
					if (controlType2 == ControlType_Enum.DynamicComboBox
						|| controlType2 == ControlType_Enum.DynamicListBox)
						return dataSourceFrom2 == DataSourceFrom_Enum.DataProvider || value != null;
					return true;
				// Accepts the value without lookup when the source is not DataProvider or the
				// value is null. If no provider resolves, SDTDataProviderContainsItem returns
				// true, and InternalValidateData reports the missing provider separately.
				case "DataProviderItemValues":
					if (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false);
				case "DataProviderItemDescriptions":
					if (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Adds an error to output for each problem found and returns false if any were found. A
		/// missing provider or output SDT returns at once, because the item checks need the SDT.
		/// The two item-name checks both run, so both can be reported together.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			// Switch controls are accepted only when the root web form uses the RWD generator.
			if (ControlType == LanviRaControlType_Enum.Switch
				&& (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
				isValid = false;
			}

			// Also applies to Edit with Descriptions, even though DataSourceFrom is not shown for
			// Edit. Its stored value, which defaults to Attributes, decides whether the provider
			// checks run.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox
				|| ControlType == LanviRaControlType_Enum.DynamicListBox
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				{
					if (this.DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
					}

					// Both an unset reference and a reference that does not resolve to a
					// DataProvider produce the same message.
					DataProvider dataProvider = this.DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
					if (dataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
					}
					KBObjectReference outputSdtReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
					SDT outputSdt = outputSdtReference == null ? null : outputSdtReference.GetKBObject(dataProvider.Model) as SDT;
					if (outputSdt == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
					}

					// Only the root's direct items are searched, so fields nested in sub-levels
					// are not found by these checks.
					IEnumerable<IStructureItem> sdtItems = (IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items;

					string dpItemValue = DataProviderItemValues;
					if (string.IsNullOrEmpty(dpItemValue))
					{
						output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						isValid = false;
					}
					else if (!(sdtItems.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
					{
						output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						isValid = false;
					}

					string dpItemDescription = DataProviderItemDescriptions;
					if (string.IsNullOrEmpty(dpItemDescription))
					{
						output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						isValid = false;
					}
					else
					{
						SDTItem descriptionItem = sdtItems.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
						if (descriptionItem == null)
						{
							output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
							isValid = false;
						}
						else if (descriptionItem.Type != eDBType.VARCHAR
							&& descriptionItem.Type != eDBType.LONGVARCHAR
							&& descriptionItem.Type != eDBType.CHARACTER)
						{
							output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
							isValid = false;
						}
					}
				}
			}

			return isValid;
		}

		/// <summary>
		/// A null provider counts as containing the item. Otherwise the provider's OutputSDT is
		/// resolved and the root is asked for an item named by value.ToString(). The item type is
		/// not checked here, unlike in InternalValidateData.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			return (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}
		/// <summary>
		/// Returns null both for a null reference and for an object that is not a DataProvider, so
		/// callers handle the two cases the same way.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// The parent must be a VariableNode or an AttributeNode; any other parent throws. Returns
		/// null when the variable has no BasedOn or the attribute node has no attribute.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				VariableNode variableNodeReference = Parent as VariableNode;
				if (variableNodeReference.BasedOn == null)
					return null;
				return KBObject.Get(FormDesignerPart.Model, variableNodeReference.BasedOn.ObjKey) as ITypedObject;
			}
			else if (Parent is AttributeNode)
			{
				AttributeNode attributeNode = Parent as AttributeNode;
				if (attributeNode.Attribute != null)
				{
					return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				}
				else return null;
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns true for every handled name, even when the value it gives is null. Any other
		/// name throws with the name and Path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					// An attribute parent, or a variable not based on an attribute, gets a null
					// default.
					VariableNode variableNodeReference = Parent as VariableNode;
					if (variableNodeReference != null && variableNodeReference.IsBasedOnAttribute())
						value = new BasedOnReference(variableNodeReference.BasedOn.ObjKey);
					else
						value = null;
					return true;
				// The parent's data type picks the field. For example, a NUMERIC parent with
				// output items Id (NUMERIC) and Name (VARCHAR), both leaves and in that order,
				// gets "Id".
				case "DataProviderItemValues":
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						eDBType type = GetDataType((BaseDesignerNode)Parent);
						value = GetFirstSDTItemByType(dataProvider, type);
					}
					return true;
				case "DataProviderItemDescriptions":
					DataProvider dataProvider1 = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider1 != null)
						value = GetFirstSDTItemByType(dataProvider1, eDBType.VARCHAR);
					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Walks the root's SDTItem entries in the order GetItems returns them and returns the
		/// first leaf whose type matches exactly, or null. Exact matching means a CHARACTER field
		/// never satisfies a VARCHAR request.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach(Jalnora.Genexus.Common.Parts.SDT.SDTItem item in ((SDT) dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject((KBModel)FormDesignerPart.Model)).SDTStructure.Root.GetItems<SDTItem>())
			{
				if(item.Type == type && item.IsLeafItem)
					return item.Name;
			}
			return null;
		}

		/// <summary>
		/// An attribute node yields its attribute's type. A variable with no BasedOn is treated as
		/// NUMERIC. Other node kinds throw.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				AttributeNode attributeNode = node as AttributeNode;
				return (attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode variableNodeReference = node as VariableNode;
				if (variableNodeReference.BasedOn == null)
					return eDBType.NUMERIC;
				return variableNodeReference.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			}
			throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// An iterator, so this body runs only when the result is enumerated. It yields at most one
		/// variable: for a dynamic combo or list box inside an AdvancedFilters ancestor with source
		/// DataProvider. The key "DataProviderSdtItem" matches the VariableDef attribute on the
		/// class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox)
			{
				if (GetParent<AdvancedFilters>() != null && DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				{
					// Assumes DataProvider is set; a null reference here throws when the sequence
					// is enumerated.
					var sdt = this.DataProvider.GetKBObject(FormDesignerPart.Model)
								.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
					bool outputCollection = this.DataProvider.GetKBObject(FormDesignerPart.Model).GetPropertyValue<bool>("OutputCollection");
					Variable oVar = new Variable(varPart);
					// A collection output types the variable on the whole SDT. Otherwise the
					// variable is typed on the level named by the root's CollectionItemName.
					if (outputCollection)
						CommonHelpers.DefineVariableOnSDT(oVar, sdt);
					else
					{
						string sdtLevelName = sdt.SDTStructure.Root.CollectionItemName;
						CommonHelpers.DefineVariableOnSDTLevel(oVar, sdt, sdtLevelName);
					}

					yield return new FormVariable(oVar, "DataProviderSdtItem");
				}
			}

		}

		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
