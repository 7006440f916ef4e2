/*
 * A designer node that stores how one web-form field is shown as a control: edit with suggest,
 * check box, switch, static or dynamic combo and list boxes, radio buttons. It stores this as
 * named property-bag values and turns the chosen settings into a flat dictionary of generator
 * properties. The property grid calls IsVisibleProperty, IsValid and GetDefaultValue for the
 * properties tagged with resolver attributes, reading pending values from the bag it passes in.
 * InternalValidateData checks the whole node, mostly the data-provider setup, and collects every
 * error before returning. GetTypedObject and GetDataType read type information from the parent
 * attribute or variable node. GetVariables declares one SDT variable when a dynamic combo or list
 * box inside advanced filters reads from a data provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef key "DataProviderSdtItem" matches the tag GetVariables puts on the
	/// FormVariable it yields, which ties that variable to the DP_SDT_ITEM_{InternalName} name
	/// pattern declared here.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Public, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		/// <summary>
		/// Each property reads and writes the bag through a string key equal to its own name, and
		/// the resolvers and IsVisibleProperty look values up by that same string, so renaming a
		/// property means renaming its key too. IsVisibleProperty reads this value as
		/// ATT.ControlType_Enum, while the generation and validation code compares it as
		/// LanviRaControlType_Enum.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionAttribute("")]
		[DefaultValue(ATT.ControlType_Enum.bEdit)]
		[CategoryAttribute("Control Info")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only when the control type is an edit. Any value other than No turns on the
		/// suggest-only properties: FilterOperator, CaseSensitive, SuggestMaxItems and
		/// SortDescriptions.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ATT.Suggest_Enum.No)]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Copied as NotifyContextChange by every setter except the switch one.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[CategoryAttribute("Control Info")]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Has no DefaultValue attribute; Descriptions is the value that shows ItemDescriptions on
		/// an edit and brings edits into the data-provider checks in InternalValidateData.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for dynamic combo and list boxes. The dynamic setters emit it as the text
		/// "Attributes" or "DataProvider"; any other value adds no DataSourceFrom key.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Limited to DataProvider objects. It is shown only for dynamic combo or list boxes whose
		/// DataSourceFrom is DataProvider, even though the resolver attribute names only
		/// DataSourceFrom.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Its Data text is passed on as DataProviderParameters by both dynamic setters whenever
		/// the object is set.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Holds a reference to the attribute whose value identifies each item. The setters emit it
		/// only when BasedOn is Attribute, resolving the key to the attribute name. Its default
		/// comes from GetDefaultValue: the parent variable's based-on attribute.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Emitted as ControlItemDescription under the same rule as ItemValues: only references
		/// based on an attribute are resolved to a name and added.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT, not a reference. IsValid
		/// checks it with SDTDataProviderContainsItem, and its default is the first leaf field
		/// whose type matches the parent field's type.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[DescriptionAttribute("ItemValues")]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// InternalValidateData requires this field to be Character, VarChar or LongVarChar. Its
		/// default is the first leaf field of type Character.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[DescriptionAttribute("ItemDescriptions")]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true; it is shown for dynamic combo and list boxes and for edits with
		/// suggest on, and emitted as ControlSortDescription.
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[DescriptionHelper("Filter operator used to select suggest options.")]
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Emitted as MaxItems, and only by the edit setter.
		/// </summary>
		[DescriptionHelper("Maximum number of records used in suggest")]
		[NodePropertyDefinition]
		[DefaultValue(5)]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// When true, the static combo, list box and radio setters also emit EmptyItemText. The
		/// dynamic setters emit the text either way.
		/// </summary>
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default is a literal key string that is passed through unchanged.
		/// </summary>
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[NodePropertyDefinition]
		[DefaultValue("GX_EmptyItemText")]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Shown only for check boxes, and emitted only when not null.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Together with SwitchUncheckedValue, this is emitted only inside the
		/// WebUserControlProperties XML built by SetSwitchControlInfo.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[DescriptionAttribute("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[DescriptionAttribute("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// IsValid rejects a null or empty value while the control type is a check box; other
		/// control types accept anything.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Emitted as ControlDirection in its integer form for radio buttons.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Emitted as ControlWhere. The edit and dynamic list box setters skip it when its text is
		/// blank after trimming, while the dynamic combo setter adds it whenever the object exists.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Its Data text is emitted as ControlRestrictedBy whenever the object is set, by the edit
		/// and both dynamic setters.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Serialized with its TypeDescriptor converter into ControlValues for static combo, list
		/// box and radio controls.
		/// </summary>
		[NodePropertyDefinition]
		[CategoryAttribute("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Picks the setter that matches ControlType and lets it add its keys to the caller's
		/// dictionary. A control type with no case adds nothing. Each setter uses Dictionary.Add,
		/// so the dictionary must not already hold any key the setter writes, or Add throws
		/// ArgumentException. Passing by ref is not what makes the additions visible to the caller,
		/// since the dictionary is a reference type.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
			{
				case LanviRaControlType_Enum.Edit:
					this.SetEditControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.CheckBox:
					this.SetCheckBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.ComboBox:
					this.SetComboBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.DynamicComboBox:
					this.SetDynamicComboBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.DynamicListBox:
					this.SetDynamicListBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.ListBox:
					this.SetListBoxControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.RadioButton:
					this.SetRadioButtonControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.Switch:
					this.SetSwitchControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Unlike the other setters, this one writes ControlType as the text "Switch" rather than
		/// the enum's integer value.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			//Attributes are in WebUserControlProperties
			properties.Add("ControlType", "Switch");
			// The Properties element is built only when at least one of the two values is
			// non-empty. For example, checked "1" with an empty unchecked value gives the opening
			// tag, one CheckedValue fragment and the closing tag, with no UncheckedValue entry.
			if (!string.IsNullOrEmpty(this.SwitchCheckedValue) || !string.IsNullOrEmpty(this.SwitchUncheckedValue))
			{
				StringBuilder attributesData = new StringBuilder();
				attributesData.Append("<Properties>");
				if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
				{
					attributesData.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
				}
				
				if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
				{
					attributesData.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
				}
				attributesData.Append("</Properties>");

				properties.Add("WebUserControlProperties", attributesData.ToString());
			}
		}

		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// Static list box: the same keys as SetComboBoxControlInfo. EmptyItemText is added
			// only when EmptyItem is true.
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
			properties.Add("NotifyContextChange", this.NotifyContextChange);

			if (this.Values != null)
			{
				// The converter returned for the Values object turns it into the string stored
				// under ControlValues; no key is added when Values is null.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// Dynamic list box: emits both data-source modes side by side. Any provider, parameter and
		/// field-name settings that are present are copied even when DataSourceFrom is Attributes,
		/// so stale data-provider values still reach the dictionary.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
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
				// Stores the KBObjectReference object itself, not a name.
				properties.Add("DataProvider", this.DataProvider);
			}

			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				// Resolves the stored key to the knowledge-base object in the designer part's
				// model and emits only its name.
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}

			// Trim is used only for the blank test; the untrimmed text is what gets stored. Data
			// must not be null here, or Trim throws.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			// Null is the only skip condition, so an empty string is still emitted.
			if (this.DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			}

			if (this.DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			}

			// From here on, keys are added unconditionally, including EmptyItemText whatever
			// EmptyItem says, and CaseSensitive, which the dynamic combo setter does not emit.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Dynamic combo box: the same keys as the dynamic list box except CaseSensitive.
		/// ControlWhere is added whenever Conditions is not null, even if its text is blank.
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
		/// Static combo box: AddEmptyItem is always written, and EmptyItemText only when EmptyItem
		/// is true.
		/// </summary>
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
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// Check box: the check and uncheck values are added even when null, since IsValid is what
		/// rejects empty ones.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);

			if (this.ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}

			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Radio: ControlValues, then direction, then the empty-item pair, with the text written
		/// only when EmptyItem is true.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			if (this.Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}

			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
		}

		/// <summary>
		/// Edit: Suggest is written under the key EditAutocomplete as its integer value. No
		/// data-provider keys are emitted here, even though InternalValidateData checks
		/// data-provider settings for edits with Descriptions input.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			properties.Add("NotifyContextChange", this.NotifyContextChange);
		}

		/// <summary>
		/// Decides whether the property grid shows a property, using the pending values in
		/// propertyBag. Every property that carries a visible-resolver attribute needs a case here,
		/// because any other name ends in the exception at the bottom.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataFrom;

			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					// Read as ATT.ControlType_Enum: bEdit is the edit control.
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.bEdit);

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox);

				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && dataFrom == ATT.DataSourceFrom_Enum.DataProvider);

				// This branch reads DataSourceFrom, Suggest and InputType from the node itself,
				// not from propertyBag, so it reflects stored values rather than unsaved edits in
				// the grid.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) && this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
					{
						return true;
					}
					if (controlType == ATT.ControlType_Enum.bEdit)
					{
						return (this.Suggest != ATT.Suggest_Enum.No || this.InputType == ATT.InputType_Enum.Descriptions);
					}
					return false;

				// Example: an edit with Suggest No and InputType Descriptions is shown. A dynamic
				// combo whose DataSourceFrom is DataProvider is hidden, because
				// DataProviderItemValues takes its place there.
				case "ItemValues":
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.bEdit)
					{
						return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return (dataFrom != ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;

				// Unlike ItemValues, on an edit this depends only on InputType being Descriptions,
				// not on Suggest.
				case "ItemDescriptions":
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.bEdit)
					{
						return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return (dataFrom != ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;

				// The same five list-style types as EmptyItemText; that case also needs EmptyItem
				// to be true.
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || controlType == ATT.ControlType_Enum.Combo || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.Radio);

				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (propertyBag.GetPropertyValue<bool>("EmptyItem") && (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox || controlType == ATT.ControlType_Enum.Combo || controlType == ATT.ControlType_Enum.ListBox || controlType == ATT.ControlType_Enum.Radio));

				case "UncheckValue":
				case "ControlTitle":
				case "CheckedValue":
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox);

				// Read through LanviRaControlType_Enum rather than ATT.ControlType_Enum.
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					// Switch is read through the tool enum, since Switch is compared as a
					// LanviRaControlType_Enum value here.
					return (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch);

				case "RadioDirection":
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Radio);

				// Shown only for an edit whose Suggest is not No.
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.bEdit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);

				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						return true;
					}
					return (controlType == ATT.ControlType_Enum.bEdit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);

				case "Values":
					ATT.ControlType_Enum cType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					return (cType == ATT.ControlType_Enum.Combo || cType == ATT.ControlType_Enum.ListBox || cType == ATT.ControlType_Enum.Radio);
			}

			// Reached for a property name with no case above; the exception message carries the
			// name and this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Checks a proposed value for the properties that carry a valid-resolver attribute. It
		/// returns true whenever the current control type or data source makes the property
		/// irrelevant, and throws for any other property name.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataFrom;

			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox)
					{
						// The as-cast makes a non-string value count as empty and invalid.
						return !string.IsNullOrEmpty(value as string);
					}
					return true;

				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// An edit needs ItemValues only when suggest is on or the input type is
					// Descriptions.
					if (controlType == ATT.ControlType_Enum.bEdit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						// With a data provider as the source, the field names in
						// DataProviderItemValues and DataProviderItemDescriptions replace these
						// attribute references, so null is accepted.
						if (dataFrom == ATT.DataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						return (value != null);
					}
					return true;

				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.bEdit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						if (dataFrom == ATT.DataSourceFrom_Enum.DataProvider)
						{
							return true;
						}
						return (value != null);
					}
					return true;

				// A null value, or a source other than a data provider, is accepted here;
				// emptiness is checked later by InternalValidateData.
				case "DataProviderItemValues":
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
					{
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}
					return true;

				case "DataProviderItemDescriptions":
					dataFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
					{
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					}
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		/// <summary>
		/// Validates the node data.
		/// </summary>
		/// <param name="output">The output.</param>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Errors are collected rather than returned early, so one call reports every problem
			// found on this node.
			bool isValid = true;

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// A switch is accepted only when the root web form uses the RWD generator.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
			}

			// The data-provider checks apply to dynamic combo and list boxes and to edits whose
			// input type is Descriptions.
			if ((ControlType == LanviRaControlType_Enum.DynamicComboBox) ||
				(ControlType == LanviRaControlType_Enum.DynamicListBox) ||
				(ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
					else
					{
						DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
						// Reads the provider's OutputSDT property to reach the SDT whose fields
						// the two item properties must name.
						SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
						if (outputSDT == null)
						{
							output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
							isValid = false;
						}
						else
						{
							string dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
								isValid = false;
							}
							else
							{
								// Only the root's direct items are searched, case-insensitively,
								// and the match must be an SDTItem. For example, "code" matches a
								// field named Code, but not a field nested inside a sub-level.
								if (!(outputSDT.SDTStructure.Root.Items.FirstOrDefault
									(
										delegate(IStructureItem i)
										{
											return i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase);
										}
									) is SDTItem))
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
									isValid = false;
								}
							}

							string dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
								isValid = false;
							}
							else
							{
								// The same lookup as for the item value, but the found item is
								// kept so its type can be checked.
								SDTItem item = outputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (item == null)
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
									isValid = false;
								}
								else if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
								{
									// A description field found with any type other than
									// Character, VarChar or LongVarChar is reported here.
									output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemValue), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
									isValid = false;
								}
							}
						}
					}
				}
			}
				
			// True only when no check above added an error.
			return isValid;
		}

		/// <summary>
		/// With no data provider referenced, the check passes, so a missing provider is reported by
		/// InternalValidateData rather than here. Otherwise the value's string form is looked up
		/// with GetItem on the output SDT's root, and the check passes when that returns an item.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			// No null check on the output SDT here, unlike InternalValidateData.
			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Null in gives null out; a reference to an object that is not a DataProvider also gives
		/// null because of the as-cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Returns the typed object behind the parent field: a variable's based-on object or an
		/// attribute. It returns null when the parent has none, and throws when the parent is
		/// neither a variable nor an attribute node.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent as VariableNode != null)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as ITypedObject;
				}
				return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				}
				return null;
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Supplies defaults for the properties that carry a default-value resolver. Every handled
		/// name returns true, even when the value it produces is null, and any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					{
						VariableNode parentvariableNode = this.Parent as VariableNode;
						if (parentvariableNode != null)
						{
							// Only a parent variable based on an attribute yields a default,
							// namely a reference to that same attribute key; every other parent
							// gives null.
							if (parentvariableNode.IsBasedOnAttribute())
							{
								value = new BasedOnReference(parentvariableNode.BasedOn.ObjKey);
								return true;
							}
						}
						value = null;
						return true;
					}

				case "DataProviderItemValues":
					{
						DataProvider dp = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dp != null)
						{
							// Example: if the parent is a date attribute, the default is the name
							// of the first leaf field of type Date in the provider's output SDT,
							// or null if there is none.
							eDBType type = GetDataType(this.Parent);
							value = GetFirstSDTItemByType(dp, type);
						}
						return true;
					}

				case "DataProviderItemDescriptions":
					{
						DataProvider dp = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dp != null)
						{
							// Descriptions default to the first Character leaf field, which is one
							// of the string types InternalValidateData accepts.
							value = this.GetFirstSDTItemByType(dp, eDBType.CHARACTER);
						}
						return true;
					}

				default:
					{
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}
		}

		/// <summary>
		/// Walks the output SDT's items in GetItems order and returns the name of the first leaf
		/// whose type equals the given type, or null if none does.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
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
		/// Gives the data type of an attribute node's attribute or of a variable's based-on object.
		/// It throws for any other kind of node.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			VariableNode variablenode;
			if (node is AttributeNode)
			{
				return
					((node as AttributeNode).Attribute.GetKBObject(
						this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				variablenode = (node as VariableNode);
				if (variablenode.BasedOn != null)
				{
					return variablenode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
			// Reached only by a variable node with no BasedOn; Numeric is returned as the fallback
			// type.
			return eDBType.NUMERIC;
		}

		/// <summary>
		/// An iterator, so none of the body runs until the result is enumerated. It yields at most
		/// one variable: only for a dynamic combo or list box placed under an AdvancedFilters
		/// ancestor that uses a data provider which is set.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.DynamicListBox)
			{
				if (this.GetParent<AdvancedFilters>() != null)
				{
					if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && this.DataProvider != null)
					{
						Jalnora.Genexus.Common.Variable dataProviderSDTitem;
						// Resolves the provider reference and then reads its OutputSDT reference
						// to find the SDT that types the variable.
						SDT dataProviderSDT = (this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
						bool outputCollection = (this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider).GetPropertyValue<bool>("OutputCollection");
						dataProviderSDTitem = new Jalnora.Genexus.Common.Variable(varPart);
						// When the provider's OutputCollection flag is true, the variable is typed
						// on the whole SDT; otherwise it is typed on the level named by the root's
						// CollectionItemName.
						if (outputCollection)
						{
							CommonHelpers.DefineVariableOnSDT(dataProviderSDTitem, dataProviderSDT);
						}
						else
						{
							CommonHelpers.DefineVariableOnSDTLevel(dataProviderSDTitem, dataProviderSDT, dataProviderSDT.SDTStructure.Root.CollectionItemName);
						}
						// The "DataProviderSdtItem" tag must match the VariableDef attribute on
						// the class.
						yield return new FormVariable(dataProviderSDTitem, "DataProviderSdtItem");
					}
				}
			}
		}

		/// <summary>
		/// Gets the help page id (f1).
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
