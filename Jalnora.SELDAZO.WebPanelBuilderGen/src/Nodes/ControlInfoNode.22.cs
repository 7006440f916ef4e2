/*
 * Holds the control settings of a form field: which kind of control it renders and the options for
 * that kind. Settings are stored in two ways, either by name in the node's property bag or in the
 * Attributes collection through singleton property definitions. GetControlInfoProperties picks one
 * builder per control type to fill a caller's dictionary. Built-in controls get numeric type
 * codes, while the user-control kinds get a type name plus one markup string of options.
 * IsVisibleProperty and IsValid answer the property grid per property name, and
 * InternalValidateData checks the whole node against the form generator, the parent node and the
 * chosen data provider's output structure, adding each problem to the output list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core.UI.Description;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Components;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WEB;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ControlTypeEditors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using ATT = Artech.Genexus.Common.Properties.ATT;
using SDTITEM = Artech.Genexus.Common.Properties.SDTITEM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node for one control's settings. Members tagged with visible or valid resolvers are
	/// answered through IsVisibleProperty and IsValid by property name. Both of those throw for a
	/// name they do not handle, so any new resolver-tagged property needs a matching case there.
	/// GetTypedObject accepts only a variable, attribute or SDT variable node as parent.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		/// <summary>
		/// Drives almost every other member: which builder GetControlInfoProperties calls, which
		/// properties IsVisibleProperty shows, and which blocks of InternalValidateData run.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum.None)]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only when the bag's control type is Edit and Suggest is not None. The Edit builder
		/// passes it as an integer code.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Sent as MaxItems, and only by the Edit builder. Like the other suggest options, it is
		/// visible only for an Edit control with suggest turned on.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Sent by the Edit and dynamic list box builders. The dynamic combo builder does not send
		/// it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// From here on, several members bypass the named bag. They read and write this.Attributes
		/// through a singleton property definition, so their stored names and defaults come from
		/// those definition types.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get { return DatasourceFromProperty.Instance.GetValue(this.Attributes); }
			set { DatasourceFromProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Reference to the data provider object. InternalValidateData resolves it against the
		/// form's model and inspects the provider's OutputSDT.
		/// </summary>
		public KBObjectReference DataProvider
		{
			get { return DatasourceDataProviderProperty.Instance.GetValue(this.Attributes); }
			set { DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value); }
		}

		public ObjectParametersType Parameters
		{
			get { return DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes); }
			set { DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
		}
		/// <summary>
		/// Used by the builders only when BasedOn is Attribute. In that case the referenced object
		/// is loaded by key and its Name is written.
		/// </summary>
		public BasedOnReference ItemValues
		{
			get { return ItemValuesProperty.Instance.GetValue(this.Attributes); }
			set { ItemValuesProperty.Instance.SetValue(this.Attributes, value); }
		}

		public BasedOnReference ItemDescriptions
		{
			get { return ItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
			set { ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
		public BasedOnReference ItemImages
		{
			get { return ItemImagesProperty.Instance.GetValue(this.Attributes); }
			set { ItemImagesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
		public BasedOnReference ItemDetails
		{
			get { return ItemDetailsProperty.Instance.GetValue(this.Attributes); }
			set { ItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
		public BasedOnReference ItemTrailingText
		{
			get { return ItemTrailingTextProperty.Instance.GetValue(this.Attributes); }
			set { ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
		public BasedOnReference ItemCategory
		{
			get { return ItemCategoryProperty.Instance.GetValue(this.Attributes); }
			set { ItemCategoryProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Names a top-level field of the data provider's output structure. When the source is a
		/// data provider, InternalValidateData requires it and matches it case-insensitively.
		/// </summary>
		public string DataProviderItemValues
		{
			get { return DataProviderItemValuesProperty.Instance.GetValue(this.Attributes); }
			set { DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Like DataProviderItemValues, but the matched field must also be of character, varchar or
		/// long varchar type.
		/// </summary>
		public string DataProviderItemDescriptions
		{
			get { return DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
			set { DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Optional, like the details and trailing text fields that follow. Validation checks that
		/// the field exists only when a name is set.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get { return DataproviderItemImagesProperty.Instance.GetValue(this.Attributes); }
			set { DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get { return DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes); }
			set { DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get { return DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes); }
			set { DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
		}

		public bool SortDescriptions
		{
			get { return SortDescriptionsProperty.Instance.GetValue(this.Attributes); }
			set { SortDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
		}
		
		/// <summary>
		/// Every builder for a built-in control type passes this flag. None of the user-control
		/// builders passes it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { this.SetPropertyValue("NotifyContextChange", value); }
		}
		/// <summary>
		/// Visible for Combo, ListBox, RadioButton, DynamicCombo, DynamicListBox and both LanviRa
		/// list kinds. The user-control builders send it under the name IncludeEmptyItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}
		/// <summary>
		/// Visible only while EmptyItem is true and the control type is in the EmptyItem list.
		/// Combo, list box and radio send it only when EmptyItem is true, while the dynamic
		/// builders and the user-control builders always send it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DefaultValue("GX_EmptyItemText")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Visible only for CheckBox. The check box builder writes it only when it is not null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}
		/// <summary>
		/// Switch values are kept apart from the check box values. The switch builder renames this
		/// one to CheckedValue inside the markup it produces.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Checked Value")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Unchecked Value")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}



		/// <summary>
		/// For a CheckBox, IsValid rejects a null or empty value. For every other type it accepts
		/// anything.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}
		/// <summary>
		/// Visible only for RadioButton, and sent as an integer code under ControlDirection.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Auto)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Filter text sent as ControlWhere. The list box and Edit builders skip it when the
		/// trimmed text is empty.
		/// </summary>
		public ConditionType Conditions
		{
			get { return ConditionsProperty.Instance.GetValue(this.Attributes); }
			set { ConditionsProperty.Instance.SetValue(this.Attributes, value); }
		}

		public ParseAttributesList InstantiatedAttributes
		{
			get { return InstantiatedAttributesProperty.Instance.GetValue(this.Attributes); }
			set { InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value); }
		}
		/// <summary>
		/// Fixed item list for Combo, ListBox and RadioButton. The builders serialize it to text
		/// with its TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}

		/// <summary>
		/// Stepper settings are stored as strings. InternalValidateData rejects each one when it is
		/// empty or not numeric with decimals.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info\\Stepper")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue("1")]
		public string StepperStep
		{
			get { return GetPropertyValue<string>("StepperStep"); }
			set { this.SetPropertyValue("StepperStep", value); }
		}

		/// <summary>
		/// When no value is set, the default is computed by the resolver type, as it is for
		/// StepperMaxValue.
		/// </summary>
		[NodePropertyDefinition(DefaultResolverType = typeof(StepperMinValueResolver))]
		[Category("Control Info\\Stepper")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string StepperMinValue
		{
			get { return GetPropertyValue<string>("StepperMinValue"); }
			set { this.SetPropertyValue("StepperMinValue", value); }
		}
		[NodePropertyDefinition(DefaultResolverType = typeof(StepperMaxValueResolver))]
		[Category("Control Info\\Stepper")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string StepperMaxValue
		{
			get { return GetPropertyValue<string>("StepperMaxValue"); }
			set { this.SetPropertyValue("StepperMaxValue", value); }
		}
		
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get { return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); }
			set { NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get { return GetPropertyValue<bool>("IncludeSearch"); }
			set { this.SetPropertyValue("IncludeSearch", value); }
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); }
			set { SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get { return EnableAddItemProperty.Instance.GetValue(this.Attributes); }
			set { EnableAddItemProperty.Instance.SetValue(this.Attributes, value); }
		}


		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get { return AddItemCaptionProperty.Instance.GetValue(this.Attributes); }
			set { AddItemCaptionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// InternalValidateData requires this for a LanviRa dynamic combo whenever EnableAddItem is
		/// true.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get { return NewItemComponentProperty.Instance.GetValue(this.Attributes); }
			set { NewItemComponentProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
			set { this.SetPropertyValue("NewItemParameters", value); }
		}

		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get { return GetPropertyValue<ToggleStyle>("ToggleStyle"); }
			set { this.SetPropertyValue("ToggleStyle", value); }
		}



		/// <summary>
		/// Fills the caller's dictionary by delegating to the one builder that matches ControlType,
		/// and a type with no case adds nothing. The builders use Dictionary.Add, so the dictionary
		/// must not already hold any key they write, ControlType at least. Otherwise an
		/// ArgumentException is thrown, including when this is called twice on the same dictionary.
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
				
				case LanviRaControlType_Enum.Combo:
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
				case LanviRaControlType_Enum.Stepper:
					SetStepperControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.LanviRaDynamicCombo:
					SetLanviRaDynamicComboControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.LanviRaToggle:
					SetLanviRaToggleControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// User-control kinds are named by a type string instead of an enum code. Their options
		/// travel as one string under WebUserControlProperties: a Properties element with one entry
		/// per option from Helpers.GetPropertyObjectString. ToggleStyle is written as its enum
		/// name.
		/// </summary>
		private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder sb;
			properties.Add("ControlType", "Toggle Bar LanviRa");
			sb = new StringBuilder();

			sb.Append("<Properties>");
			sb.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", this.EmptyItem));
			sb.Append(Helpers.GetPropertyObjectString("EmptyItemText", this.EmptyItemText));
			sb.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", this.NoResultsFoundText));
			sb.Append(Helpers.GetPropertyObjectString("ToggleStyle", this.ToggleStyle.ToString()));
			sb.Append("</Properties>");

			properties.Add("WebUserControlProperties", sb.ToString());
		}

		/// <summary>
		/// Sends only display and search options. Data source keys such as the data provider or
		/// field names are not added by this builder. The invite message goes out under the name
		/// SearchFieldPlaceholder.
		/// </summary>
		private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder sb;
			properties.Add("ControlType", "Dynamic Combo Box LanviRa");
			sb = new StringBuilder();

			sb.Append("<Properties>");
			sb.Append(Helpers.GetPropertyObjectString("IncludeSearch", this.IncludeSearch));
			sb.Append(Helpers.GetPropertyObjectString("EnableAddItem", this.EnableAddItem));
			sb.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", this.EmptyItem));
			sb.Append(Helpers.GetPropertyObjectString("EmptyItemText", this.EmptyItemText));
			sb.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", this.NoResultsFoundText));
			sb.Append(Helpers.GetPropertyObjectString("AddItemCaption", this.AddItemCaption));
			sb.Append(Helpers.GetPropertyObjectString("SearchFieldPlaceholder", this.SearchFieldInviteMessage));
			sb.Append("</Properties>");

			properties.Add("WebUserControlProperties", sb.ToString());
		}

		/// <summary>
		/// The step, min and max strings are passed exactly as stored. Whether they are numeric is
		/// checked in InternalValidateData, not here.
		/// </summary>
		private void SetStepperControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder sb;
			properties.Add("ControlType", "Stepper LanviRa");
			sb = new StringBuilder();

			sb.Append("<Properties>");
			sb.Append(Helpers.GetPropertyObjectString("Step", this.StepperStep));
			sb.Append(Helpers.GetPropertyObjectString("MinValue", this.StepperMinValue));
			sb.Append(Helpers.GetPropertyObjectString("MaxValue", this.StepperMaxValue));
			sb.Append("</Properties>");

			properties.Add("WebUserControlProperties", sb.ToString());
		}

		/// <summary>
		/// The markup is added only when at least one value is set, and each empty value is left
		/// out. For example, checked "Y" with an empty unchecked value yields Properties holding
		/// only CheckedValue. With both empty, no WebUserControlProperties key is written at all.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			StringBuilder sb;
			properties.Add("ControlType", "Switch");
			if (!string.IsNullOrEmpty(this.SwitchCheckedValue) || !string.IsNullOrEmpty(this.SwitchUncheckedValue))
			{
				sb = new StringBuilder();
				sb.Append("<Properties>");
				if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
					sb.Append(Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
				if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
					sb.Append(Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
				sb.Append("</Properties>");
				properties.Add("WebUserControlProperties", sb.ToString());
			}
		}
		/// <summary>
		/// Same keys as the combo builder. EmptyItemText is sent only when EmptyItem is true, and
		/// ControlValues only when Values is not null.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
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
		/// Data-bound list box. Each optional source setting is added only when present, and the
		/// fixed filter, sort, case and empty-item keys are always added.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);
			// Any DataSourceFrom value other than Attributes or DataProvider adds no
			// DataSourceFrom key.
			if (this.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			// An attribute-based item value is written as the attribute's name, looked up by
			// ObjKey in the form's model. Any other BasedOn kind writes nothing.
			if (this.ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// ControlWhere is sent only when the condition text is non-blank after trimming. The
			// dynamic combo builder sends it whenever Conditions is not null.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);
			if (this.InstantiatedAttributes != null)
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
		/// Writes the same keys as the dynamic list box, with two differences. CaseSensitive is not
		/// sent, and ControlWhere is added even when its text is blank.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);
			if (this.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider != null)
				properties.Add("DataProvider", DataProvider);
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			if (this.ItemValues != null && this.ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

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
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
		}
		
		/// <summary>
		/// The check and uncheck values are always added, even when null. IsValid is what keeps
		/// them non-empty for a CheckBox.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
			properties.Add("ControlCheckValue", this.CheckedValue);

			properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", this.NotifyContextChange);

		}

		/// <summary>
		/// ControlValues comes from the Values converter. The direction is sent as an integer, and
		/// EmptyItemText is added only when EmptyItem is true.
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
		/// Suggest is sent under the name EditAutocomplete. Item values and descriptions count only
		/// when attribute-based, and ControlWhere only when its trimmed text is non-empty.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (this.ItemValues != null && this.ItemValues.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.Conditions != null)
			{
				if (!string.IsNullOrEmpty(this.Conditions.Data.Trim()))
				{
					properties.Add("ControlWhere", this.Conditions.Data);
				}
			}
			if (this.InstantiatedAttributes != null)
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
		/// Answers the property grid's visibility question for each resolver-tagged property. Most
		/// cases compare this node's ControlType, while the suggest-related cases read the control
		/// type from the passed bag as the standard enum.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit);

				case "CheckedValue":
				case "UncheckValue":
				case "ControlTitle":
					return (ControlType == LanviRaControlType_Enum.CheckBox);

				// Hidden whenever EmptyItem is off, whatever the control type.
				case "EmptyItemText":
					if (!this.EmptyItem)
						return false;

					return (ControlType == LanviRaControlType_Enum.DynamicCombo ||
					        ControlType == LanviRaControlType_Enum.DynamicListBox ||
					        ControlType == LanviRaControlType_Enum.Combo ||
					        ControlType == LanviRaControlType_Enum.ListBox ||
					        ControlType == LanviRaControlType_Enum.RadioButton ||
					        ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo ||
					        ControlType == LanviRaControlType_Enum.LanviRaToggle);

				case "EmptyItem":
					return (ControlType == LanviRaControlType_Enum.DynamicCombo ||
					        ControlType == LanviRaControlType_Enum.DynamicListBox ||
					        ControlType == LanviRaControlType_Enum.Combo ||
					        ControlType == LanviRaControlType_Enum.ListBox ||
					        ControlType == LanviRaControlType_Enum.RadioButton ||
					        ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo ||
					        ControlType == LanviRaControlType_Enum.LanviRaToggle);

				// Example: an Edit control with Suggest None hides all three properties, and
				// switching Suggest to any other value shows them. Any non-Edit type hides them.
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
						return false;

					return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);

				case "RadioDirection":
					return (ControlType == LanviRaControlType_Enum.RadioButton);

				case "SwitchUncheckedValue":
				case "SwitchCheckedValue":
					return (ControlType == LanviRaControlType_Enum.Switch);

				case "Values":
					return (ControlType == LanviRaControlType_Enum.Combo ||
					        ControlType == LanviRaControlType_Enum.ListBox ||
					        ControlType == LanviRaControlType_Enum.RadioButton);

				case "StepperStep":
				case "StepperMinValue":
				case "StepperMaxValue":
					return (ControlType == LanviRaControlType_Enum.Stepper);

				// Shown only for the three dynamic list types, and only while the data source is a
				// data provider.
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProviderItemImages":
				case "DataProviderItemDetails":
				case "DataProviderItemTrailingText":
					return ((ControlType == LanviRaControlType_Enum.DynamicCombo ||
					         ControlType == LanviRaControlType_Enum.DynamicListBox ||
					         ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo) &&
					        this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider);

				// Reached for any property name not listed above, so a resolver added to a new
				// property fails here with the property name and node path.
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
						propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns true when the value is acceptable. Every case that does not apply to the current
		/// settings returns true, so only relevant settings can fail.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ATT.ControlType_Enum b;
			switch (propertyName)
			{
				// A hidden property, or a source other than a data provider, always passes. A set
				// value must name an item under the root of the output SDT of the data provider
				// held in the bag. With no resolvable provider, the value passes.
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "DataProviderItemImages":
				case "DataProviderItemDetails":
				case "DataProviderItemTrailingText":
					if (!IsVisibleProperty(propertyName, propertyBag))
						return true;
					if (this.DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
						return true;
					if (value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					return true;

				case "CheckedValue":
				case "UncheckValue":
					b = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (b != ATT.ControlType_Enum.CheckBox)
						return true;
					return !string.IsNullOrEmpty(value as string);

				// A value is required only for an Edit with InputType Descriptions, or for a
				// dynamic combo or list box that does not take its data from a data provider.
				case "ItemDescriptions":
					b = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (b == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
							return true;
						return value != null;
					}
					if (b == ATT.ControlType_Enum.DynamicCombo || b == ATT.ControlType_Enum.DynamicListBox)
					{
						if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
							return true;
						return value != null;
					}
					return true;

				// Trace: an Edit with Suggest not None needs a value. An Edit with Suggest None
				// needs one only when InputType is Descriptions. A dynamic combo or list box needs
				// one unless its source is a data provider.
				case "ItemValues":
					b = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (b == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None)
							return value != null;
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
							return true;
						return value != null;
					}
					if (b == ATT.ControlType_Enum.DynamicCombo || b == ATT.ControlType_Enum.DynamicListBox)
					{
						if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
							return true;
						return value != null;
					}
					return true;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Collects every error into output and returns false if any was found. Most checks set
		/// flag and continue, but some return false at once and skip the remaining checks.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool flag = true;
			if (this.ControlType == LanviRaControlType_Enum.Stepper)
			{
				// Stepper, switch and LanviRa dynamic combo are accepted only when the form
				// generator is AbstractLayout.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				// Readonly is checked only on a variable or SDT variable parent. An attribute
				// parent never triggers this error.
				if ((this.Parent is VariableNode && ((VariableNode)this.Parent).Readonly) ||
				    (this.Parent is SDTVariableNode && ((SDTVariableNode)this.Parent).Readonly))
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				// The stepper user control must exist in the model under the name K2BT_Stepper.
				if (Jalnora.Genexus.Common.Objects.UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				// Each stepper value check returns at once, so an empty step reports one error and
				// the min and max values are not examined.
				if (string.IsNullOrEmpty(this.StepperStep))
				{
					output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (!NumericHelper.IsNumericWithDecimals(this.StepperStep))
				{
					output.Add(new OutputError(string.Format(Messages.StepPropertyIsNotAValidNumber, this.StepperStep), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (string.IsNullOrEmpty(this.StepperMinValue))
				{
					output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (!NumericHelper.IsNumericWithDecimals(this.StepperMinValue))
				{
					output.Add(new OutputError(string.Format(Messages.MinValuePropertyIsNotAValidNumber, this.StepperMinValue), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (string.IsNullOrEmpty(this.StepperMaxValue))
				{
					output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				if (!NumericHelper.IsNumericWithDecimals(this.StepperMaxValue))
				{
					output.Add(new OutputError(string.Format(Messages.MaxValuePropertyIsNotAValidNumber, this.StepperMaxValue), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			if (this.ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				// The combo is rejected anywhere below a grid columns node or a free style section
				// node, not only directly under one.
				if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				if (this.EnableAddItem && this.NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}
			}

			if (this.ControlType == LanviRaControlType_Enum.Switch &&
			    (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				flag = false;
			}

			// The data provider checks cover the three dynamic list types, plus an Edit showing
			// descriptions.
			if (this.ControlType == LanviRaControlType_Enum.DynamicCombo ||
			    this.ControlType == LanviRaControlType_Enum.DynamicListBox ||
			    this.ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo ||
			    (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions))
			{
				// Returns the flag rather than true, so errors found above still make the node
				// invalid.
				if (this.DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
					return flag;

				if (this.DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}

				// A reference that does not resolve to a data provider in the model gets the same
				// error as an empty reference.
				Jalnora.Genexus.Common.Objects.DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
				if (dp == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				SDT dataProviderSDT = ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
				if (dataProviderSDT == null)
				{
					output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}

				// An error is raised only when both are false. A provider marked OutputCollection
				// passes even if its SDT root is not a collection, and so does a collection root
				// without that flag.
				if (!((PropertiesObject)dp).GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				// A LanviRa dynamic combo whose data provider returns K2BT_ExtendedControlValues
				// skips the item value and description checks below.
				if (this.ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo && dataProviderSDT.Name == "K2BT_ExtendedControlValues")
					return flag;

				// The item value field is mandatory, and it must match a top-level SDT item
				// case-insensitively. Nested items are not searched.
				string dpItemValue = this.DataProviderItemValues;
				if (string.IsNullOrEmpty(dpItemValue))
				{
					output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}
				else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
				{
					output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}

				string dpItemDescription = this.DataProviderItemDescriptions;
				if (string.IsNullOrEmpty(dpItemDescription))
				{
					output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					flag = false;
				}
				else
				{
					// The item description field must be a top-level item whose type is character,
					// varchar or long varchar. A numeric field, for instance, gets the
					// must-be-string error.
					SDTItem item = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i =>
						i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
					if (item == null)
					{
						output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						flag = false;
					}
					else if (item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR && item.Type != eDBType.VARCHAR)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						flag = false;
					}
				}

				// The field check is called before the && so that it always runs and reports.
				// Writing flag && ... would stop reporting missing image, details or trailing text
				// fields once any earlier error had set flag to false.
				flag = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemImages) && flag;
				flag = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemDetails) && flag;
				flag = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemTrailingText) && flag;
			}

			return flag;
		}

		/// <summary>
		/// An empty name means the optional field is unused and passes. Otherwise the name must
		/// match, case-insensitively, an item directly under the SDT root, or one error naming the
		/// field and provider is added.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT,
			string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				return true;
			}
			if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i =>
				i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(
					string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name),
					MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		/// <summary>
		/// A null provider counts as containing the item. Otherwise the value's string form is
		/// looked up by name under the root of the provider's output SDT.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider==null)
			{
				return true;
			}
			return (((PropertiesObject)dataProvider).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null for a null reference, or when the reference resolves to something other
		/// than a data provider in the form's model.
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
		/// Returns the type information of the parent field. A variable with no BasedOn and an
		/// attribute node with no Attribute both give null, and an SDT variable always returns its
		/// TypeInfo. Any other parent kind throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode variable = (VariableNode)this.Parent;
				if (variable.BasedOn == null)
					return null;
				return variable.TypeInfo;
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute != null)
					return ((AttributeNode)this.Parent).TypeInfo;
				return null;
			}
			else if (this.Parent is SDTVariableNode)
			{
				return ((SDTVariableNode)this.Parent).TypeInfo;
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}


		/// <summary>
		/// Reads the data type of an attribute or variable node. An attribute is loaded from the
		/// form's model, and a variable uses its BasedOn type or falls back to VARCHAR when it has
		/// none. Any other node kind throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
				return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			else if (node is VariableNode)
			{
				VariableNode variable = (VariableNode)node;
				if (variable.BasedOn != null)
					return variable.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				else
					return Jalnora.Genexus.Common.eDBType.VARCHAR;
			}
			else
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);

		}

		/// <summary>
		/// Returns a fixed help page identifier for this kind of node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}


	}
}
