/*
 * Describes one web panel control's settings (edit, check box, combo or list box, radio button,
 * switch) and turns them into a flat name/value dictionary used for generation. Each setting is
 * stored with GetPropertyValue/SetPropertyValue under a key equal to its property name. The
 * resolver attributes send the property grid to IsVisibleProperty, IsValid and GetDefaultValue,
 * which read sibling values from the passed property bag. GetControlInfoProperties dispatches on
 * ControlType to one builder per control kind, and InternalValidateData checks the data provider
 * fields. GetTypedObject and GetDataType take type information from the parent variable or
 * attribute node, and GetVariables may add one internal SDT variable.
 */
using System;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Description;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;
using Artech.Common.Helpers.Types;
using System.Drawing.Design;
using ATT = Artech.Genexus.Common.Properties.ATT;
using GXCommon = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Chooses which builder GetControlInfoProperties runs and feeds most visibility and
		/// validity rules below. Those resolvers read it from the bag as ATT.ControlType_Enum,
		/// except the switch fields, which read it as LanviRaControlType_Enum.
		/// </summary>
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than None makes FilterOperator,
		/// CaseSensitive and SuggestMaxItems visible and ItemValues required. The edit builder
		/// emits it as the integer EditAutocomplete.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[DefaultValue(ATT.Suggest_Enum.None)]
		[Category("Control Info")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Copied into the dictionary by every builder except the switch builder, which emits only
		/// ControlType and the switch values.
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
		/// Shown only for Edit controls. The value Descriptions makes ItemDescriptions visible and
		/// required, and also brings an Edit control into the data provider checks of
		/// InternalValidateData.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for dynamic combo and list boxes. It decides whether items come from
		/// ItemValues/ItemDescriptions attributes or from fields of a data provider's output SDT.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Visible only for a dynamic combo or list box whose DataSourceFrom is DataProvider. Its
		/// OutputSDT property is read by validation, default resolution and GetVariables.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// The dynamic builders emit only its Data text, as DataProviderParameters, and only when
		/// it is not null.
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
		/// Builders emit it only when BasedOn is Attribute, as the attribute's name looked up by
		/// ObjKey in the model. Its default comes from GetDefaultValue, which copies the parent
		/// variable's based-on attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required for an Edit control with InputType Descriptions, and for attribute-sourced
		/// dynamic controls. Builders emit it as ControlItemDescription, with the same
		/// attribute-only rule as ItemValues.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Name of an item in the data provider's output SDT, emitted as
		/// DPItemValuesFieldSpecifier. Its default is the first leaf item whose type equals the
		/// parent node's data type.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Name of the output SDT item used for item texts. Its default is the first leaf CHARACTER
		/// item, and InternalValidateData accepts only CHARACTER, VARCHAR or LONGVARCHAR items.
		/// </summary>
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Emitted as ControlSortDescription by the edit and dynamic builders; visible for dynamic
		/// controls and for edits with a suggest mode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Emitted cast to int by the edit and dynamic builders, whether or not suggest is active.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Emitted by the edit and dynamic list box builders; the dynamic combo box builder leaves
		/// it out.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Only the edit builder emits it, under the key MaxItems.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// The combo, list and radio builders add EmptyItemText only when this is true. The dynamic
		/// builders always add both AddEmptyItem and EmptyItemText.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Visible only when EmptyItem is true and the control kind is one that lists items.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Check box only; the builder emits it only when it is not null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Together with SwitchUncheckedValue it is packed into a single WebUserControlProperties
		/// fragment, not emitted as its own key.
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
		/// IsValid rejects an empty value only for check boxes. The check box builder adds it even
		/// when it is null, as ControlCheckValue.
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

		/// <summary>
		/// Emitted cast to int as ControlDirection by the radio button builder.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Emitted as ControlWhere. The edit and dynamic list box builders skip whitespace-only
		/// text, while the dynamic combo box builder emits it whenever the object is not null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Emitted as ControlRestrictedBy, using its Data text, whenever it is not null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Fixed value list for combo, list and radio controls, serialized to one string by its
		/// TypeDescriptor converter.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Adds the entries for the current ControlType to the caller's dictionary. Because
		/// Dictionary.Add throws on a duplicate key, the dictionary must not already hold keys such
		/// as ControlType or NotifyContextChange. A ControlType matching no case adds nothing.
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
		/// Unlike the other builders, it stores ControlType as the text "Switch" rather than an
		/// int. The checked and unchecked values go into an XML-like fragment.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder builder = null;

			properties.Add("ControlType", "Switch");

			// The fragment is built only when at least one value is set. Example: checked "S" and
			// unchecked empty gives "<Properties>" + the CheckedValue object string +
			// "</Properties>". With both empty, no WebUserControlProperties key is added.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				builder = new StringBuilder();
				builder.Append("<Properties>");

				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					builder.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}

				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					builder.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}

				builder.Append("</Properties>");
				properties.Add("WebUserControlProperties", builder.ToString());
			}
		}

		/// <summary>
		/// Same output as the combo box builder: type, empty-item flag and its text when the flag
		/// is set, context notification, and the serialized Values.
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
				// The converter registered for the value list type produces the string form stored
				// under ControlValues.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Emits everything a dynamic list box needs from either source. Optional keys are skipped
		/// when their property is null, while the trailing flags are always added.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			// Only the Attributes and DataProvider values map to a text entry; any other value
			// leaves DataSourceFrom out of the dictionary.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (DataProvider != null)
			{
				// The reference object itself is stored, not the name of the data provider.
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				// KBObject.Get resolves the key against the designer's model, and the dictionary
				// receives the object's Name.
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			// Conditions.Data must not be null here because Trim is called on it; text made only
			// of spaces is treated as no condition.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}

			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			// Added unconditionally, so EmptyItemText appears even when EmptyItem is false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Mirrors the dynamic list box builder, except that it omits CaseSensitive and emits
		/// ControlWhere whenever Conditions is not null.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}

			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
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
				properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		
		/// <summary>
		/// The static value list and empty-item settings for a plain combo box; EmptyItemText is
		/// added only when EmptyItem is true.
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
		/// ControlTitle is optional. Both check values are always added, so IsValid is where empty
		/// values get caught.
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
		/// Emits values, direction, context notification and empty-item settings; EmptyItemText is
		/// added only when EmptyItem is true.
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
		/// Emits all suggest-related keys regardless of the Suggest value. Item attributes are
		/// added only when attribute-based, and conditions only when they are not blank.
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
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Decides grid visibility from the bag's current values, so the answer follows edits
		/// before they are committed. The Conditions case instead reads this node's own
		/// DataSourceFrom, Suggest and InputType. Any name named in a visibility resolver attribute
		/// must be handled here, or the default case throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					// Both properties apply only to plain edits.
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;

				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Example: DynamicComboBox with DataProvider gives true, while DynamicComboBox
					// with Attributes or an Edit control gives false.
					return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;

				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

					if (controlType == ATT.ControlType_Enum.Edit)
					{
						// Example: an Edit with Suggest None but InputType Descriptions still
						// shows ItemValues.
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					else if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						// When a data provider is the source, DataProviderItemValues takes over,
						// so ItemValues is hidden.
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

					if (controlType == ATT.ControlType_Enum.Edit)
					{
						// For edits, descriptions are needed only when items are shown by
						// description; suggest alone does not require them.
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					else if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;

				case "Values":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// Only the controls with a fixed value list show Values.
					return controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.RadioButton;

				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || (controlType == ATT.ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);

				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

					// Attribute-sourced dynamic controls always show filters; edits show them only
					// when suggest or descriptions are in use.
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
					{
						return true;
					}
					else if (controlType == ATT.ControlType_Enum.Edit)
					{
						return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions;
					}
					return false;

				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit)
					{
						// These three are suggest settings, so they are hidden for every non-Edit
						// control and for an Edit with Suggest None.
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
					}
					else
					{
						return false;
					}

				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return controlType == ATT.ControlType_Enum.RadioButton || controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;

				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					// The text is shown only when the flag is on and the control kind can show an
					// empty item.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") && (controlType == ATT.ControlType_Enum.RadioButton || controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox);

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;

				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// The switch kind is compared through LanviRaControlType_Enum, unlike the
					// other cases.
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioButton;

				default:
					// Reached for any property name without a rule here; the message includes the
					// node Path.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Checks a proposed value against the bag's other settings. It returns true wherever a
		/// rule does not apply, so only the named combinations can fail.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum ct;
			ATT.DataSourceFrom_Enum dsf;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					ct = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

					if (ct == ATT.ControlType_Enum.CheckBox)
					{
						// A non-string value gives null through the as cast and counts as empty.
						return !string.IsNullOrEmpty(value as string);
					}
					return true;

				case "ItemValues":
					ct = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (ct == ATT.ControlType_Enum.Edit)
					{
						if ((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None) ||
						   (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions))
						{
							// Required when the edit suggests or displays descriptions; otherwise
							// any value, including null, is accepted.
							return value != null;
						}
						return true;
					}
					else if ((ct == ATT.ControlType_Enum.DynamicComboBox) || (ct == ATT.ControlType_Enum.DynamicListBox))
					{
						// Example: a DynamicListBox with Attributes and a null value fails; with
						// DataProvider it passes whatever the value.
						return (dsf == ATT.DataSourceFrom_Enum.DataProvider) || (value != null);
					}
					return true;

				case "ItemDescriptions":
					ct = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if (ct == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					else if ((ct == ATT.ControlType_Enum.DynamicComboBox) || (ct == ATT.ControlType_Enum.DynamicListBox))
					{
						return (dsf == ATT.DataSourceFrom_Enum.DataProvider) || (value != null);
					}
					return true;

				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					dsf = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if ((dsf == ATT.DataSourceFrom_Enum.DataProvider) && (value != null))
					{
						// Checks that the named field exists in the data provider's output SDT. A
						// missing or unresolved DataProvider yields null, which
						// SDTDataProviderContainsItem accepts, leaving that case to
						// InternalValidateData.
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, propertyName == "DataProviderItemDescriptions");
					}
					return true;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Writes each problem to output as an error at this node's position and keeps checking, so
		/// several errors can be reported at once. The one exception is a data provider reference
		/// that does not resolve, which returns false at once.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool resp = true;

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// RootElement must be a WebFormNode; switches are accepted only with the RWD
				// generator.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					resp = false;
				}
			}

			// Edits with InputType Descriptions enter too, but the checks below still run only
			// when DataSourceFrom is DataProvider.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox ||
				(ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						resp = false;
					}
					else
					{
						DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

						if (dataProvider == null)
						{
							output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
							// Returns here because every later check needs the data provider's
							// output SDT.
							return false;
						}

						// OutputSDT is resolved in the data provider's own model; a result that is
						// not an SDT is reported as not found.
						Jalnora.Genexus.Common.Objects.SDT sdtColl = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as Jalnora.Genexus.Common.Objects.SDT;
						if (sdtColl == null)
						{
							output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							resp = false;
						}
						else
						{
							// Only the root level's direct Items are searched, by case-insensitive
							// name, so "code" matches an item "Code".
							StructureItem<SDTLevelEntity> sdt = sdtColl.SDTStructure.Root as StructureItem<SDTLevelEntity>;

							string dpItemValue = DataProviderItemValues;

							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								resp = false;
							}
							else if (!(sdt.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								resp = false;
							}

							string dpItemDescription = DataProviderItemDescriptions;

							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								resp = false;
							}
							else
							{
								SDTItem descItem = sdt.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

								if (descItem == null)
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									resp = false;
								}
								else if (descItem.Type != eDBType.CHARACTER && descItem.Type != eDBType.LONGVARCHAR && descItem.Type != eDBType.VARCHAR)
								{
									output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemValue), MessageLevel.Error, new FormDesignerPosition(this)));
									resp = false;
								}
							}
						}
					}
				}
			}

			return resp;
		}

		/// <summary>
		/// Returns true when there is no data provider, so the field rules are skipped. Otherwise
		/// it looks the value's string form up with GetItem on the output SDT root.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}

			return ((Jalnora.Genexus.Common.Objects.SDT)((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model)).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null for a null reference or for an object that is not a DataProvider.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Gives the type source of the owning control: the object a variable is based on, or the
		/// attribute of an attribute node. It returns null when the parent has neither, and throws
		/// for any other parent kind.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				if ((Parent as VariableNode).BasedOn != null)
				{
					return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			else if (Parent is AttributeNode)
			{
				if ((Parent as AttributeNode).Attribute != null)
				{
					return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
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
		/// Always returns true; value may still be null when there is nothing to suggest. Names
		/// without a rule throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					if (Parent is VariableNode)
					{
						VariableNode variable = Parent as VariableNode;

						// Only a variable based on an attribute supplies a default; attribute
						// parents and other variables give null.
						if (variable.IsBasedOnAttribute())
						{
							value = (new BasedOnReference(variable.BasedOn.ObjKey));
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

				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

					if (dataProvider != null)
					{
						// Example: a parent variable based on a NUMERIC attribute makes the values
						// default the first leaf NUMERIC item, while descriptions always look for
						// CHARACTER.
						Jalnora.Genexus.Common.eDBType dataType = (propertyName == "DataProviderItemValues") ? GetDataType((BaseDesignerNode)Parent) : eDBType.CHARACTER;

						value = GetFirstSDTItemByType(dataProvider, dataType);
					}
					else
					{
						value = null;
					}
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return true;
		}

		/// <summary>
		/// Walks the output SDT root's items in enumeration order and returns the name of the first
		/// leaf whose type matches exactly, or null when none matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

			using (IEnumerator<SDTItem> enumerator = ((StructureItem<SDTLevelEntity>)sdt.SDTStructure.Root).GetItems<SDTItem>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SDTItem item = enumerator.Current;

					if (item.IsLeafItem && ((item as SDTItem).Type == type))
					{
						return item.Name;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the data type from the node's attribute or from the variable's based-on object. A
		/// variable with no BasedOn counts as NUMERIC, and any other node kind throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type);
			}
			else if (node is VariableNode)
			{
				VariableNode variable = node as VariableNode;

				if (variable.BasedOn != null)
				{
					return (variable.BasedOn.GetTypedObject(FormDesignerPart.Model).Type);
				}
				else
				{
					return Jalnora.Genexus.Common.eDBType.NUMERIC;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}

		#region IVariablesGenerator Members
		/// <summary>
		/// Lazy iterator that yields at most one variable: for a dynamic combo or list box inside
		/// an AdvancedFilters ancestor whose data comes from a data provider.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox)
			{
				if (this.GetParent<AdvancedFilters>() != null && DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					// DataProvider must be set here; it is resolved once for the output SDT and
					// again for the OutputCollection flag.
					Jalnora.Genexus.Common.Objects.SDT sdtDP = ((PropertiesObject)DataProvider.GetKBObject(FormDesignerPart.Model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

					bool outputCollection = ((PropertiesObject)DataProvider.GetKBObject(FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection");

					Jalnora.Genexus.Common.Variable varDynamicControl = new Jalnora.Genexus.Common.Variable(varPart);

					// A collection output is typed by the whole SDT. Otherwise the variable is
					// typed by the level named in the root's CollectionItemName.
					if (outputCollection)
					{
						CommonHelpers.DefineVariableOnSDT(varDynamicControl, sdtDP);
					}
					else
					{
						string outputCollectionItemName = (string)sdtDP.SDTStructure.Root.CollectionItemName;

						CommonHelpers.DefineVariableOnSDTLevel(varDynamicControl, sdtDP, outputCollectionItemName);
					}

					// The key matches the one declared in this class's VariableDef attribute.
					yield return new FormVariable(varDynamicControl, "DataProviderSdtItem");
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
