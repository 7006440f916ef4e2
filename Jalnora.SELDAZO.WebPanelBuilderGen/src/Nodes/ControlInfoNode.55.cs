/*
 * Holds the input-control settings of a form field on a designer node (edit, check box, fixed or
 * dynamic combo and list box, radio button or switch) and flattens them into a key/value
 * dictionary for generation. Every property is kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty, IsValid and GetDefaultValue answer
 * designer queries by property name, and they mostly read ControlType, Suggest, InputType and
 * DataSourceFrom from the bag they are passed. InternalValidateData checks the whole node and adds
 * errors to an output list instead of throwing. When a Data Provider feeds a dynamic control, its
 * output SDT is resolved through the knowledge base model to check and default item names, and
 * GetVariables declares the SDT variable such controls need inside advanced filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.AdvancedParsers;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Migrator;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Migrator.Recognizers;
using Jalnora.SELDAZO.Common.Model.Stats;
using LanviRa.Utils.Guids;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using _ = LanviRa.Resources.Messages;

	[NodeDefinition
	(
		"ControlInfo",
		false,
		"LanviRa.Resources.Icons, ControlInfo",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		ImageProperties = "ControlType"
	)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.HideFromBuilder, "DP_SDT_ITEM_{InternalName}", true)]
	public partial class ControlInfoNode : BaseDesignerNode,
		INodeIsVisibleProperty,
		INodeValidProperty,
		INodeGetDefaultValue,
		IGetTypedObject,
		IVariablesGenerator
	{
		#region Node properties
		/// <summary>
		/// ControlType chooses which Set*ControlInfo method GetControlInfoProperties runs, and most
		/// visibility and validity rules below branch on it first.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		[Description("")]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Suggest is written as EditAutocomplete only for Edit controls. When it is not None, it
		/// also makes the item and filter settings visible.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum.None)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// DataSourceFrom only takes effect for dynamic combo and list boxes, and for Edit controls
		/// whose InputType is Descriptions. Attributes uses ItemValues and ItemDescriptions, while
		/// DataProvider uses the DataProvider* properties.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Reference to the Data Provider object. Validation and defaults resolve it through
		/// FormDesignerPart.Model and then follow its OutputSDT property to the SDT whose items are
		/// named below.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue. When the parent is a variable based on an
		/// attribute, it points at that attribute; otherwise it stays null.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of an item in the Data Provider's output SDT, not a reference. IsValid
		/// checks that the item exists, InternalValidateData checks it again case-insensitively,
		/// and the default is the first leaf item whose type matches the parent field's type.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Also an output-SDT item name. Its default is the first CHARACTER leaf item, and
		/// InternalValidateData requires the chosen item to be CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Fixed combo, list and radio controls write this text to the output only when EmptyItem
		/// is true. The dynamic variants write it whatever EmptyItem holds.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[DefaultValue("GX_EmptyItemText")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Used only by the Switch branch, where it goes inside the WebUserControlProperties
		/// fragment rather than becoming a top-level entry.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// Check-box values are written under the keys ControlCheckValue and ControlUnCheckValue.
		/// IsValid rejects an empty or null value while ControlType is CheckBox.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Fixed item list for ComboBox, ListBox and RadioButton. It is serialized with its
		/// TypeDescriptor converter when written out.
		/// </summary>
		[NodePropertyDefinition
		]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		#endregion
		/// <summary>
		/// Adds the entries for the current ControlType to the caller's dictionary in place. Every
		/// branch uses Dictionary.Add, so a dictionary that already holds a key such as ControlType
		/// makes the call throw ArgumentException. A ControlType value without a case adds nothing.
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
		/// Unlike the other branches, this one writes ControlType as the string "Switch" rather
		/// than the enum's integer value.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder str;
			
			properties.Add("ControlType", "Switch");
			// The property fragment is built only when at least one value is set. For example,
			// checked "Y" with an empty unchecked value gives Properties wrapping only the
			// CheckedValue entry, and two empty values add no WebUserControlProperties key at all.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) ||
				!string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				str = new StringBuilder();
				str.Append("<Properties>");

				if (!string.IsNullOrEmpty(SwitchCheckedValue))
					str.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
					str.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));

				str.Append("</Properties>");
				properties.Add("WebUserControlProperties", str.ToString());
			}
		}

		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// ControlType is cast to int, so the numeric value of the enum member is what reaches
			// the consumer.
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			// EmptyItemText is left out when EmptyItem is false, so consumers must not expect that
			// key for fixed list boxes.
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				// Values is turned into one string by the converter registered for its type. The
				// key is omitted when no values were set.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Writes the full dynamic list-box setup. Data-source keys, referenced item names,
		/// conditions and Data Provider field names are included only when they are set, while the
		/// filter, sort, case, empty-item and context flags are always written.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			// DataSourceFrom values other than Attributes and DataProvider add no DataSourceFrom
			// key.
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			// DataProvider and Parameters are written even when DataSourceFrom is Attributes, as
			// long as they are non-null.
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			// Only a BasedOn of Reference is resolved. The key of the referenced object is looked
			// up in the model and its Name is stored, so any other BasedOn kind produces no
			// ControlItemValues entry.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Reference)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Reference)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			// ControlWhere is skipped when the condition text is empty or only whitespace, but the
			// untrimmed text is what gets stored.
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

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);

			// EmptyItemText is written even when EmptyItem is false, unlike the fixed list-box
			// branch.
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Mirrors the dynamic list-box branch with two differences. ControlWhere is added whenever
		/// Conditions is non-null, even if its text is blank, and no CaseSensitive entry is
		/// written.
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
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Reference)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Reference)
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
		/// Same entries as the fixed list-box branch: empty-item flag and text, the context flag,
		/// and the serialized Values.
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
		/// ControlTitle is omitted when null, but the checked and unchecked values are always
		/// added, even if null.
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
		/// RadioDirection is written as its integer value under ControlDirection, next to the same
		/// Values and empty-item handling as the fixed combo box.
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
		/// The suggest setting is written as EditAutocomplete. MaxItems, FilterOperator, sort and
		/// case flags are always included, even when Suggest is None.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Reference)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Reference)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if ((InstantiatedAttributes != null))
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		#region Node validation and defaults

		/// <summary>
		/// Answers whether the designer should show a property. Names without a case throw
		/// WebPanelDesignerException, so every property that asks this resolver for its visibility
		/// needs a case here. ControlType is read as ATT.ControlType_Enum except in the Switch
		/// case, which reads it as LanviRaControlType_Enum.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "DataSourceFrom":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox;
					}
				// The Data Provider settings are visible only for a dynamic combo or list box
				// whose DataSourceFrom is DataProvider. For an Edit control they stay hidden.
				case "Parameters":
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
						}
					}
					return false;
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
				// Example: an Edit control with Suggest None and InputType Descriptions shows
				// ItemValues. A DynamicComboBox with DataSourceFrom DataProvider hides it, because
				// DataProviderItemValues takes its place.
				case "ItemValues":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
								propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						}
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						}
					}
					return false;
				// Unlike ItemValues, a non-None Suggest alone does not reveal ItemDescriptions on
				// an Edit control; only InputType Descriptions does.
				case "ItemDescriptions":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
						}
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						}
					}
					return false;
				// Dynamic combo and list boxes always show the sort option, while an Edit control
				// shows it only when Suggest is on.
				case "SortDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							return true;
						}
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
						}
					}
					return false;
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				case "EmptyItem":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ||
							controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox ||
							controlType == ATT.ControlType_Enum.RadioButton;
					}
				// Hidden whenever EmptyItem is false, and otherwise shown for the same five
				// control types that show EmptyItem.
				case "EmptyItemText":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (propertyBag.GetPropertyValue<bool>("EmptyItem"))
						{
							return controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ||
								controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox ||
								controlType == ATT.ControlType_Enum.RadioButton;
						}
					}
					return false;
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") ==
							ATT.ControlType_Enum.CheckBox;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") ==
							ATT.ControlType_Enum.RadioButton;
				// In these two cases DataSourceFrom, Suggest and InputType are read from the
				// node's own properties, not from the propertyBag argument; only ControlType comes
				// from the bag.
				case "Conditions":
				case "InstantiatedAttributes":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox) &&
							DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
						{
							return true;
						}
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.Descriptions;
						}
					}
					return false;
				case "Values":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.ComboBox || controlType == ATT.ControlType_Enum.ListBox ||
							controlType == ATT.ControlType_Enum.RadioButton;
					}
				default:
					throw new WebPanelDesignerException(string.Format(_.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Checks one proposed value against the settings currently in the bag. It returns true
		/// wherever a rule does not apply and throws for property names without a case.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					{
						if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox)
						{
							// The value is cast with as string, so a non-string value is treated
							// as empty and rejected.
							return !string.IsNullOrEmpty(value as string);
						}
					}
					return true;
				// A value is required only when the property is visible and relevant: an Edit
				// control with suggest or descriptions, or a dynamic control fed from attributes.
				// In the Data Provider case, null passes here because the DataProvider* properties
				// carry the data.
				case "ItemValues":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None ||
								propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							{
								return value != null;
							}
							return true;
						}
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
							{
								return true;
							}
							return value != null;
						}
					}
					return true;
				case "ItemDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							{
								return value != null;
							}
							return true;
						}
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
							{
								return true;
							}
							return value != null;
						}
					}
					return true;
				// A non-null name is checked against the Data Provider's output SDT. With no Data
				// Provider set, SDTDataProviderContainsItem returns true, leaving the
				// empty-reference error to InternalValidateData.
				case "DataProviderItemValues":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
						{
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
						}
					}
					return true;
				case "DataProviderItemDescriptions":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
						{
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
						}
					}
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(_.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Runs every check and keeps going after a failure, so one call can report several errors
		/// against this node. The result is false if any check failed.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;

			DataProvider dataProvider;
			SDT outputSdt;
			string dpItemValue;
			string dpItemDescription;
			SDTItem dpItem;

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// A Switch control is valid only when the root WebFormNode uses the ReactBoostrap
				// generator; any other generator adds an error.
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.ReactBoostrap)
				{
					output.Add(new OutputError(_.SwitchOnlyAvailableInRWD
							, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			#region DataProvider

			// The Data Provider checks cover dynamic combo and list boxes, and Edit controls with
			// InputType Descriptions. Other control types skip this whole block even if
			// DataSourceFrom is DataProvider.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox
				|| ControlType == LanviRaControlType_Enum.DynamicListBox
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions)
				)
			{
				if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(_.DataProviderPropertyCannotBeEmpty
							, MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
					else
					{
						dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
						// The output SDT is reached through the Data Provider's OutputSDT
						// property. A null at either step leads to the
						// DataProviderOutputSDTNotFound error in the else branch below.
						KBObjectReference outputSdtReference = dataProvider == null ? null : ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT");
						outputSdt = outputSdtReference == null ? null : outputSdtReference.GetKBObject(dataProvider.Model) as SDT;
						if (outputSdt != null)
						{
							dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(_.ItemValueCannotBeEmptyIfDataSourceIsDataProvider
									, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							//item in sdt exists
							else if (!(((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items.FirstOrDefault(i => ((string)i.Name).Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(string.Format(_.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name)
									, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}

							// The description is checked even after the value check failed, so
							// both errors can be reported together.
							dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(_.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider
									, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							else
							{
								//item in sdt exists
								dpItem = ((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items.FirstOrDefault(i => ((string)i.Name).Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (dpItem == null)
								{
									output.Add(new OutputError(string.Format(_.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name)
										, MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
								//description must be a string
								else if (dpItem.Type != eDBType.CHARACTER && dpItem.Type != eDBType.VARCHAR && dpItem.Type != eDBType.LONGVARCHAR)
								{
									output.Add(new OutputError(string.Format(_.DataProviderItemDescriptionMustBeString, dpItemValue)
											, MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
							}
						}
						else
						{
							// The message names the resolved Data Provider when there is one, and
							// otherwise the reference's ToString, for example when the reference
							// no longer resolves to a Data Provider.
							output.Add(new OutputError(string.Format(_.DataProviderOutputSDTNotFound, dataProvider != null ? dataProvider.Name : DataProvider.ToString())
												, MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}
					}
				}
			}

			#endregion

			return valid;
		}

		/// <summary>
		/// Looks up the item by value.ToString() in the root level of the Data Provider's output
		/// SDT and returns true when it is found. A null Data Provider counts as found.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null) return true;
			SDT sdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			return (((SDTLevel)sdt.SDTStructure.Root).GetItem(value.ToString()) != null);
		}

		/// <summary>
		/// Null-tolerant conversion: a null reference gives null, and a reference to an object that
		/// is not a DataProvider also gives null through the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			else
				return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Returns the type source of the field this control belongs to, which is either the object
		/// a parent variable is based on or a parent attribute. It returns null when that base is
		/// not set and throws for any other kind of parent.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				VariableNode variableNode = Parent as VariableNode;
				if (variableNode.BasedOn == null)
					return null;
				return KBObject.Get(FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
			}
			if (Parent is AttributeNode)
			{
				if (((AttributeNode)Parent).Attribute == null)
					return null;
				return ((AttributeNode)Parent).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
			}
			throw new WebPanelDesignerException(_.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Supplies defaults for the resolvers declared on the properties. Each handled name
		/// returns true, even when the value it produces is null, and unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			VariableNode variableNode;
			eDBType dataType;
			switch (propertyName)
			{
				// The default reference is built from the variable's BasedOn key, but only when
				// the variable is based on an attribute. Otherwise ItemValues starts empty.
				case "ItemValues":
					if (!(Parent is VariableNode))
					{
						value = null;
						return true;
					}
					variableNode = Parent as VariableNode;
					if (!variableNode.IsBasedOnAttribute())
					{
						value = null;
						return true;
					}
					value = new BasedOnReference((EntityKey)variableNode.BasedOn.ObjKey);
					return true;
				// Picks the first leaf SDT item whose type equals the parent field's type. For
				// example, a numeric attribute parent selects the first NUMERIC leaf item's name,
				// or null if there is none.
				case "DataProviderItemValues":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						dataType = GetDataType((BaseDesignerNode)Parent);
						value = GetFirstSDTItemByType(dataProvider, dataType);
					}
					return true;
				// Only CHARACTER items are picked here, although InternalValidateData also accepts
				// VARCHAR and LONGVARCHAR descriptions.
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
					{
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					}
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(_.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Walks the items returned by GetItems on the output SDT's root and returns the Name of
		/// the first leaf whose type matches, or null when none does. Non-leaf items are skipped
		/// even if their type matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in ((StructureItem<SDTLevelEntity>)(((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root).GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the data type used to pick the default value item. A variable without a BasedOn
		/// counts as NUMERIC, and any node other than an attribute or a variable throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode var = node as VariableNode;
				if (var.BasedOn != null)
				{
					return ((Jalnora.Genexus.Common.ITypedObject)var.BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
				}
				return eDBType.NUMERIC;
			}
			throw new WebPanelDesignerException(_.PELRETECErrorInGetNodeDataType);
		}
		#endregion

		#region IVariablesGenerator

		/// <summary>
		/// Lazy iterator, so nothing is resolved until the caller enumerates it. It yields at most
		/// one variable, and only for a dynamic combo or list box that sits under an
		/// AdvancedFilters ancestor and takes its data from a Data Provider.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ControlInfoNode controlInfoNode = this;
			Jalnora.Genexus.Common.Objects.SDT sdt;

			if ((controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
				controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicListBox) &&
				controlInfoNode.GetParent<AdvancedFilters>() != null &&
				controlInfoNode.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				sdt = ((PropertiesObject)controlInfoNode.DataProvider.GetKBObject(controlInfoNode.FormDesignerPart.Model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(controlInfoNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				// OutputCollection decides the variable's shape. When true, the variable is typed
				// by the whole SDT; otherwise it is typed by the SDT level named by the root's
				// CollectionItemName.
				bool outputCollection = ((PropertiesObject)controlInfoNode.DataProvider.GetKBObject(controlInfoNode.FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection");
				Variable variable = new Variable(varPart);
				if (outputCollection)
				{
					CommonHelpers.DefineVariableOnSDT(variable, sdt);
				}
				else
				{
					string itemName = (string)((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)sdt.SDTStructure.Root).CollectionItemName;
					CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, itemName);
				}
				// The key "DataProviderSdtItem" matches the VariableDef attribute declared on this
				// class.
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}
		}

		#endregion
		public override int GetHelpPageId()
		{
			//Node help id
			return 20028;
		}
	}
}
