/*
 * Describes how a form field is shown as a control (edit, check box, combo, list, radio, switch,
 * stepper, and the LanviRa combo or toggle bar), and turns those settings into export entries.
 * GetControlInfoProperties switches on ControlType and hands a shared dictionary to one
 * Set...ControlInfo method. That method adds keys either as plain values or as one Properties XML
 * string. IsVisibleProperty and IsValid answer per-property questions from the designer, reading
 * some inputs from the passed property bag and others from this node. InternalValidateData checks
 * the whole node, first per control type and then for the data provider setup used by data-driven
 * controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils.Helpers;
using Helpers = Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Settings are kept in two ways: named values read and written with GetPropertyValue and
	/// SetPropertyValue, and values kept in Attributes through the Instance of a property
	/// definition class. Each property's getter and setter use the same store.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		#region Properties
		/// <summary>
		/// Almost every other member depends on ControlType. GetControlInfoProperties picks the
		/// export method from it, IsVisibleProperty shows or hides most properties by it, and
		/// InternalValidateData runs extra checks for Stepper, LanviRaDynamicCombo and Switch.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]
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
		/// IsVisibleProperty shows this only while the ControlType in the property bag is Edit. It
		/// is exported as EditAutocomplete, as its integer value. Any value other than None makes
		/// FilterOperator, CaseSensitive and SuggestMaxItems visible, and makes IsValid require
		/// ItemValues for an Edit control.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		[Category("Control Info")]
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
		/// Written unchanged by the export method of every built-in type except Switch. The Switch,
		/// Stepper and LanviRa methods leave it out. IsVisibleProperty has no case for it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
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
		/// Visible only for Edit. An Edit control with InputType Descriptions counts as using a
		/// data source in InternalValidateData, and IsValid then requires both ItemValues and
		/// ItemDescriptions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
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
		/// The dynamic combo and list box exports write only the Attributes and DataProvider cases,
		/// as text; any other value adds no DataSourceFrom key. With DataProvider, IsValid stops
		/// requiring ItemValues and ItemDescriptions for dynamic controls, and InternalValidateData
		/// checks the provider and its output structure instead.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get
			{
				return DatasourceFromProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DatasourceFromProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// InternalValidateData resolves this reference in the form's model and reports an error
		/// when it is unset or does not resolve to a DataProvider. The dynamic exports add the
		/// reference object itself under DataProvider, not a name.
		/// </summary>
		public KBObjectReference DataProvider
		{
			get
			{
				return DatasourceDataProviderProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DatasourceDataProviderProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Exported as its Data under DataProviderParameters, only by the two dynamic built-in
		/// controls and only when not null.
		/// </summary>
		public ObjectParametersType Parameters
		{
			get
			{
				return DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Exported as the Name of the object that KBObject.Get finds for ObjKey in the form's
		/// model, and only when BasedOn is AttributeOrVariable; any other BasedOn kind exports
		/// nothing.
		/// </summary>
		public BasedOnReference ItemValues
		{
			get
			{
				return ItemValuesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ItemValuesProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Follows the same rule as ItemValues but is written under the key ControlItemDescription.
		/// </summary>
		public BasedOnReference ItemDescriptions
		{
			get
			{
				return ItemDescriptionsProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ItemDescriptionsProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
		public BasedOnReference ItemImages
		{
			get
			{
				return ItemImagesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ItemImagesProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
		public BasedOnReference ItemDetails
		{
			get
			{
				return ItemDetailsProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ItemDetailsProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
		public BasedOnReference ItemTrailingText
		{
			get
			{
				return ItemTrailingTextProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ItemTrailingTextProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
		public BasedOnReference ItemCategory
		{
			get
			{
				return ItemCategoryProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ItemCategoryProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Name of the field in the data provider's output structure that supplies item values. The
		/// exports skip only null, so an empty string is still written. InternalValidateData
		/// requires a non-empty name that matches a top-level item of that structure, ignoring
		/// case.
		/// </summary>
		public string DataProviderItemValues
		{
			get
			{
				return DataProviderItemValuesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DataProviderItemValuesProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Checked like DataProviderItemValues. In addition, the matched field must be of
		/// character, varchar or long varchar type.
		/// </summary>
		public string DataProviderItemDescriptions
		{
			get
			{
				return DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// This field, DataProviderItemDetails and DataProviderItemTrailingText are optional.
		/// ValidateThatSDTFieldExists checks each one only when it is non-empty.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get
			{
				return DataproviderItemImagesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DataproviderItemImagesProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get
			{
				return DataproviderItemDetailsProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DataproviderItemDetailsProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get
			{
				return DataproviderItemTrailingTextProperty.Instance.GetValue(Attributes);
			}
			set
			{
				DataproviderItemTrailingTextProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Exported as ControlSortDescription by Edit and by both dynamic built-in controls.
		/// </summary>
		public bool SortDescriptions
		{
			get
			{
				return SortDescriptionsProperty.Instance.GetValue(Attributes);
			}
			set
			{
				SortDescriptionsProperty.Instance.SetValue(Attributes, value);
			}
		}


		/// <summary>
		/// Visible only for Edit with a Suggest other than None. Edit and the dynamic controls
		/// still export its integer value whatever that visibility is.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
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


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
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
		/// Written as MaxItems only by the Edit export. With no value set, the declared default is
		/// 5.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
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
		/// Built-in types export this as AddEmptyItem. The LanviRa combo and toggle bar pack it
		/// into their XML as IncludeEmptyItem.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		[Category("Control Info")]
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
		/// The combo, list box and radio exports add this text only when EmptyItem is true. The
		/// dynamic exports and the LanviRa XML always include it, so text set earlier is still
		/// written while EmptyItem is false.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DefaultValue("GX_EmptyItemText")]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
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

		/// <summary>
		/// Check box only. It is exported whenever it is not null, so an empty string is still
		/// written.
		/// </summary>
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
		/// The Switch export packs this value as CheckedValue and SwitchUncheckedValue as
		/// UncheckedValue in the Properties XML; SetSwitchControlInfo decides when the XML is left
		/// out.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Checked Value")]
		[Category("Control Info")]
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
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Description("Unchecked Value")]
		[Category("Control Info")]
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
		/// IsValid rejects a null or empty value while the bag's ControlType is CheckBox. The check
		/// box export adds it as ControlCheckValue even when it is null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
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
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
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
		/// Written as ControlDirection, its integer value, by the radio button export.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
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
		/// Exported as ControlWhere. Edit and the dynamic list box skip it when Data is blank after
		/// trimming. The dynamic combo box adds it whenever Conditions is not null.
		/// </summary>
		public ConditionType Conditions
		{
			get
			{
				return ConditionsProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ConditionsProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Written as its Data under ControlRestrictedBy by Edit and both dynamic controls when not
		/// null.
		/// </summary>
		public ParseAttributesList InstantiatedAttributes
		{
			get
			{
				return InstantiatedAttributesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				InstantiatedAttributesProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Fixed item list for the combo, list box and radio. It is exported as the string produced
		/// by the TypeDescriptor converter for its runtime type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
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
		/// Stepper settings are kept as strings. InternalValidateData requires each of step, min
		/// and max to be non-empty and to pass NumericHelper.IsNumericWithDecimals.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue("1")]
		[Category(@"Control Info\Stepper")]
		public string StepperStep
		{
			get
			{
				return GetPropertyValue<string>("StepperStep");
			}
			set
			{
				SetPropertyValue("StepperStep", value);
			}
		}


		/// <summary>
		/// No fixed DefaultValue is given; the attribute names StepperMinValueResolver as the
		/// default resolver, and StepperMaxValue does the same with its own resolver.
		/// </summary>
		[NodePropertyDefinition(DefaultResolverType = typeof(StepperMinValueResolver))]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category(@"Control Info\Stepper")]
		public string StepperMinValue
		{
			get
			{
				return GetPropertyValue<string>("StepperMinValue");
			}
			set
			{
				SetPropertyValue("StepperMinValue", value);
			}
		}

		[NodePropertyDefinition(DefaultResolverType = typeof(StepperMaxValueResolver))]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category(@"Control Info\Stepper")]
		public string StepperMaxValue
		{
			get
			{
				return GetPropertyValue<string>("StepperMaxValue");
			}
			set
			{
				SetPropertyValue("StepperMaxValue", value);
			}
		}

		/// <summary>
		/// Packed into the Properties XML of both LanviRa list controls.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get
			{
				return NoResultsFoundTextProperty.Instance.GetValue(Attributes);
			}
			set
			{
				NoResultsFoundTextProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Unlike the neighbouring LanviRa combo settings, this value is stored by name through
		/// GetPropertyValue and SetPropertyValue rather than through its definition's Instance.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get
			{
				return GetPropertyValue<bool>("IncludeSearch");
			}
			set
			{
				SetPropertyValue("IncludeSearch", value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get
			{
				return SearchFieldInviteMessageProperty.Instance.GetValue(Attributes);
			}
			set
			{
				SearchFieldInviteMessageProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// When this is true on a LanviRa dynamic combo, InternalValidateData reports an error
		/// unless NewItemComponent is set.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get
			{
				return EnableAddItemProperty.Instance.GetValue(Attributes);
			}
			set
			{
				EnableAddItemProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get
			{
				return AddItemCaptionProperty.Instance.GetValue(Attributes);
			}
			set
			{
				AddItemCaptionProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get
			{
				return NewItemComponentProperty.Instance.GetValue(Attributes);
			}
			set
			{
				NewItemComponentProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			get
			{
				return GetPropertyValue<ObjectParametersType>("NewItemParameters");
			}
			set
			{
				SetPropertyValue("NewItemParameters", value);
			}
		}

		/// <summary>
		/// Written into the toggle bar XML as the text returned by ToString.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyle ToggleStyle
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyle>("ToggleStyle");
			}
			set
			{
				SetPropertyValue("ToggleStyle", value);
			}
		}

		#endregion

		/// <summary>
		/// Adds this control's export entries to a dictionary the caller owns, filling the caller's
		/// instance in place. Each Set method uses Add, so a key already present, for example
		/// ControlType, makes Add throw ArgumentException; call this at most once per dictionary. A
		/// ControlType with no case here adds nothing at all.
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
				// The three LanviRa control types export ControlType as a display string and pack
				// their settings into one Properties XML string. The built-in types export
				// ControlType as the enum's integer value, with one entry per setting.
				case LanviRaControlType_Enum.Stepper: SetStepperControlInfo(ref properties); break;
				case LanviRaControlType_Enum.LanviRaDynamicCombo: SetLanviRaDynamicComboControlInfo(ref properties); break;
				case LanviRaControlType_Enum.LanviRaToggleBar: SetLanviRaToggleControlInfo(ref properties); break;
			}
		}


		/// <summary>
		/// Writes a readable ControlType name and a single WebUserControlProperties XML string.
		/// Each setting is rendered by Helpers.GetPropertyObjectString between the Properties tags
		/// in a fixed order. EmptyItemText is included even when EmptyItem is false.
		/// </summary>
		private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Toggle Bar LanviRa");

			StringBuilder sbWebProperties = new StringBuilder();

			sbWebProperties.Append("<Properties>");
			// The LanviRa controls name this setting IncludeEmptyItem, while the built-in
			// controls use AddEmptyItem.
			sbWebProperties.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", EmptyItem));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("EmptyItemText", EmptyItemText));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", NoResultsFoundText));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("ToggleStyle", ToggleStyle.ToString()));
			sbWebProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sbWebProperties.ToString());
		}

		/// <summary>
		/// Only the LanviRa interface settings go into the XML; none of the data source settings
		/// (DataProvider, item fields, conditions) are written here. SearchFieldInviteMessage is
		/// written under the key SearchFieldPlaceholder.
		/// </summary>
		private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Dynamic Combo Box LanviRa");

			StringBuilder sbWebProperties = new StringBuilder();

			sbWebProperties.Append("<Properties>");
			sbWebProperties.Append(Helpers.GetPropertyObjectString("IncludeSearch", IncludeSearch));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("EnableAddItem", EnableAddItem));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("IncludeEmptyItem", EmptyItem));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("EmptyItemText", EmptyItemText));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("NoResultsFoundText", NoResultsFoundText));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("AddItemCaption", AddItemCaption));
			sbWebProperties.Append(Helpers.GetPropertyObjectString("SearchFieldPlaceholder", SearchFieldInviteMessage));
			sbWebProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sbWebProperties.ToString());
		}

		/// <summary>
		/// Step, MinValue and MaxValue go in as the stored strings. Their numeric checks are done
		/// only in InternalValidateData, so exporting an unvalidated node can write non-numeric
		/// text.
		/// </summary>
		private void SetStepperControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Stepper LanviRa");

			var sbProperties = new StringBuilder();

			sbProperties.Append("<Properties>");

			sbProperties.Append(Helpers.GetPropertyObjectString("Step", StepperStep));
			sbProperties.Append(Helpers.GetPropertyObjectString("MinValue", StepperMinValue));
			sbProperties.Append(Helpers.GetPropertyObjectString("MaxValue", StepperMaxValue));

			sbProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sbProperties.ToString());
		}
		/// <summary>
		/// Writes the name Switch rather than an integer, followed by an optional XML string
		/// holding only the values that are set.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			// With a checked value but no unchecked value, the method returns here and no
			// WebUserControlProperties entry is written. Example: checked "Y" and unchecked "N"
			// writes both values, while checked empty and unchecked "N" writes only
			// UncheckedValue. With both empty, the result is an empty Properties element.
			if (!String.IsNullOrEmpty(SwitchCheckedValue) && String.IsNullOrEmpty(SwitchUncheckedValue))
				return;

			var sbWebProperties = new StringBuilder();

			sbWebProperties.Append("<Properties>");

			if (!String.IsNullOrEmpty(SwitchCheckedValue))
				sbWebProperties.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));

			if (!String.IsNullOrEmpty(SwitchUncheckedValue))
				sbWebProperties.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));

			sbWebProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sbWebProperties.ToString());
		}

		/// <summary>
		/// The list box and combo box exports write the same keys in the same order.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Exports the full data source description. Optional settings get a key only when set.
		/// FilterOperator, ControlSortDescription, CaseSensitive, AddEmptyItem, EmptyItemText and
		/// NotifyContextChange are always written. Compared with the dynamic combo box, it also
		/// adds CaseSensitive and skips blank conditions.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.AttributeOrVariable)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.AttributeOrVariable)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// Data is trimmed only for this test, and the untrimmed text is exported. Example: "
			// " is skipped, while " A > 1 " is written with its spaces.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			// Only null is skipped here, so an empty field specifier is still exported.
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("CaseSensitive", CaseSensitive);

			properties.Add("AddEmptyItem", EmptyItem);

			properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes the same keys as the dynamic list box, except CaseSensitive. The field specifiers
		/// are added before ControlWhere instead of after it.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.AttributeOrVariable)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.AttributeOrVariable)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			// Any Conditions that is not null is exported, even when its Data is blank.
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
			properties.Add("ControlType", (int)ControlType);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			properties.Add("NotifyContextChange", NotifyContextChange);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// The check and uncheck values are always added, even when null; only ControlTitle is
		/// optional.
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
		/// Adds ControlValues before ControlDirection. AddEmptyItem is always written, and
		/// EmptyItemText only when EmptyItem is true.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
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
		/// Item values, descriptions, conditions and restrictions come from the same properties the
		/// dynamic controls use. DataProvider, its parameters and the DataSourceFrom key are not
		/// written for Edit.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);

			properties.Add("EditAutocomplete", (int)Suggest);

			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.AttributeOrVariable)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.AttributeOrVariable)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("MaxItems", SuggestMaxItems);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("CaseSensitive", CaseSensitive);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		#region Validators
		#region Interface Validators
		/// <summary>
		/// Answers whether the designer shows a property. Unknown names throw
		/// WebPanelDesignerException, so any property name that can be passed here needs a case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					// These first cases read ControlType from the property bag as the GeneXus ATT
					// enum. The later cases read this node's own LanviRa ControlType.
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit;
				// A suggest setting is shown only while the bag says Edit and Suggest is not None.
				// Example: Edit with Suggest None hides all three settings.
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					{
						if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.Edit)
							return false;
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
					}
				// Edit, CheckBox, Switch and Stepper are not in this list, so the empty item
				// option is hidden for them.
				case "EmptyItem":
					return ControlType == LanviRaControlType_Enum.DynamicComboBox
						|| ControlType == LanviRaControlType_Enum.DynamicListBox
						|| ControlType == LanviRaControlType_Enum.ComboBox
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton
						|| ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo
						|| ControlType == LanviRaControlType_Enum.LanviRaToggleBar;
				// EmptyItem is read from this node, not from the bag, so the text stays hidden
				// until the stored EmptyItem is true.
				case "EmptyItemText":
					{
						if (!EmptyItem)
							return false;
						return ControlType == LanviRaControlType_Enum.DynamicComboBox
							|| ControlType == LanviRaControlType_Enum.DynamicListBox
							|| ControlType == LanviRaControlType_Enum.ComboBox
							|| ControlType == LanviRaControlType_Enum.ListBox
							|| ControlType == LanviRaControlType_Enum.RadioButton
							|| ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo
							|| ControlType == LanviRaControlType_Enum.LanviRaToggleBar;
					}
				// The check box title and both values share one visibility rule. IsValid below
				// also requires the two values for a check box.
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return ControlType == LanviRaControlType_Enum.CheckBox;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return ControlType == LanviRaControlType_Enum.Switch;
				case "RadioDirection":
					return ControlType == LanviRaControlType_Enum.RadioButton;
				// Only the controls with a fixed item list show Values.
				case "Values":
					return ControlType == LanviRaControlType_Enum.ComboBox
						|| ControlType == LanviRaControlType_Enum.ListBox
						|| ControlType == LanviRaControlType_Enum.RadioButton;
				case "StepperStep":
				case "StepperMinValue":
				case "StepperMaxValue":
					return ControlType == LanviRaControlType_Enum.Stepper;
				default:
					// The message is formatted with the property name and this node's Path.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Checks one property value against settings in the property bag. For ItemValues and
		/// ItemDescriptions, the bag's ControlType picks the rule, while DataSourceFrom is read
		/// from this node. Unknown names throw WebPanelDesignerException.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				// For Edit, a value is required when Suggest is anything but None; otherwise it is
				// required only when InputType is Descriptions. For a dynamic combo or list box,
				// it is required unless the source is a data provider. Other types accept
				// anything. Example: Edit with Suggest None and an InputType other than
				// Descriptions accepts null.
				case "ItemValues":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None)
								return value != null;
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
								return true;
							return value != null;
						}

						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
						}

						return true;
					}
				// Same rule as ItemValues, except that Suggest plays no part for Edit.
				case "ItemDescriptions":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");

						if (controlType == ATT.ControlType_Enum.Edit)
						{
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum.Descriptions)
								return true;
							return value != null;
						}

						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						{
							if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
								return true;
							return value != null;
						}

						return true;
					}
				// Only a check box requires these values. The value is read with "as string", so a
				// non-string value becomes null and fails.
				case "CheckedValue":
				case "UncheckValue":
					{
						if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") != ATT.ControlType_Enum.CheckBox)
							return true;
						return !String.IsNullOrEmpty(value as string);
					}
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProviderItemImages":
				case "DataProviderItemDetails":
				case "DataProviderItemTrailingText":
					{
						if (!IsVisibleProperty(propertyName, propertyBag))
							return true;

						// Field names matter only when the source is a data provider. A null value
						// is accepted here; emptiness is reported by InternalValidateData instead.
						if (DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
							return true;

						if (value == null)
							return true;

						// The DataProvider reference comes from the bag, not from this node. A
						// missing reference, or one that is not a DataProvider, becomes null, and
						// SDTDataProviderContainsItem then accepts the value.
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					}
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		#endregion
		#region Internal Validation
		/// <summary>
		/// Adds one OutputError per problem to output and returns false if any was found. Most
		/// checks set valid to false and carry on, so several errors are reported together. The
		/// stepper value checks and the data provider lookups return at once. Example: a stepper
		/// outside RWD with an empty step reports the RWD error, any read-only or user control
		/// error, then the empty-step error, and returns false.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool valid = true;

			if (ControlType == LanviRaControlType_Enum.Stepper)
			{
				// The root element is cast to WebFormNode. The stepper, the LanviRa dynamic combo
				// and the switch are accepted only with the RWD generator.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}

				// Read-only is checked only on the direct parent, and only for variable and SDT
				// variable parents; an attribute parent is not checked here.
				if ((Parent is VariableNode && ((VariableNode)Parent).Readonly) || (Parent is SDTVariableNode && ((SDTVariableNode)Parent).Readonly))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}

				// The stepper requires a user control named K2BT_Stepper to be found in the model.
				if (UserControl.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}

				// From here on, each failing stepper check returns at once. Only the first bad
				// value among step, min and max is reported, and the rest of the method does not
				// run.
				if (String.IsNullOrEmpty(this.StepperStep))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if (!NumericHelper.IsNumericWithDecimals(this.StepperStep))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.StepPropertyIsNotAValidNumber, this.StepperStep), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if (String.IsNullOrEmpty(this.StepperMinValue))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if (!NumericHelper.IsNumericWithDecimals(this.StepperMinValue))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MinValuePropertyIsNotAValidNumber, this.StepperMinValue), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if (String.IsNullOrEmpty(this.StepperMaxValue))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if (!NumericHelper.IsNumericWithDecimals(this.StepperMaxValue))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MaxValuePropertyIsNotAValidNumber, this.StepperMaxValue), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo)
			{
				// The LanviRa dynamic combo has the same RWD-only rule as the stepper.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}

				// The LanviRa dynamic combo is rejected anywhere below grid columns or a
				// free-style section.
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}

				// An unset NewItemComponent is an error only while EnableAddItem is true.
				if (EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			// Only these controls read items from a data source; Edit counts only when InputType
			// is Descriptions.
			bool usesDataSource = ControlType == LanviRaControlType_Enum.DynamicComboBox
				|| ControlType == LanviRaControlType_Enum.DynamicListBox
				|| ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions);

			// Without a data provider source there is nothing more to check, and the result so far
			// is returned.
			if (!usesDataSource || DataSourceFrom != ControlDataSourceFrom_Enum.DataProvider)
				return valid;

			if (DataProvider == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// A reference that does not resolve to a DataProvider gives the same message as an
			// empty one.
			DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

			if (dataProvider == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// OutputSDT names the structure the provider returns. A missing reference, or one that
			// does not resolve to an SDT, stops validation with DataProviderOutputSDTNotFound.
			KBObjectReference outputSDTReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			SDT dataProviderSDT = outputSDTReference == null ? null : outputSDTReference.GetKBObject(dataProvider.Model) as SDT;

			if (dataProviderSDT == null)
			{
				output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// Either the provider's OutputCollection setting or a collection root in the SDT meets
			// the collection rule; it is an error only when both are false.
			if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}

			// When a LanviRa dynamic combo's data provider returns the K2BT_ExtendedControlValues
			// structure, the item value, description and extra field checks below are all skipped.
			if (ControlType == LanviRaControlType_Enum.LanviRaDynamicCombo && dataProviderSDT.Name == "K2BT_ExtendedControlValues")
				return valid;

			// Only the top-level items of the structure root are searched, by name and ignoring
			// case, and the match must be an SDTItem, so a sub-level with that name does not
			// count. Example: "CustomerId" matches an item named "customerid".
			string dpItemValue = DataProviderItemValues;

			if (String.IsNullOrEmpty(dpItemValue))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}
			else if (!(((StructureItem<SDTLevelEntity>)dataProviderSDT.SDTStructure.Root).Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}

			string dpItemDescription = DataProviderItemDescriptions;

			if (String.IsNullOrEmpty(dpItemDescription))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}
			else
			{
				// Besides existing, the description field must be of character, varchar or long
				// varchar type; a numeric field is reported with
				// DataProviderItemDescriptionMustBeString.
				var sdtItem = ((StructureItem<SDTLevelEntity>)dataProviderSDT.SDTStructure.Root).Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

				if (sdtItem == null)
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
				else if (sdtItem.Type != eDBType.CHARACTER && sdtItem.Type != eDBType.LONGVARCHAR && sdtItem.Type != eDBType.VARCHAR)
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			// The single & runs every field check even after an earlier failure, so each missing
			// optional field gets its own message. With &&, the check would be skipped once valid
			// was false.
			valid = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemImages) & valid;
			valid = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemDetails) & valid;
			valid = ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemTrailingText) & valid;

			return valid;
		}

		/// <summary>
		/// Null or empty field names pass, because these fields are optional. Otherwise it uses the
		/// same top-level, case-insensitive SDTItem lookup as the required fields.
		/// </summary>
		bool ValidateThatSDTFieldExists(Jalnora.Common.Diagnostics.OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if (!String.IsNullOrEmpty(fieldName))
			{
				if (!(((StructureItem<SDTLevelEntity>)dataProviderSDT.SDTStructure.Root).Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Looks up the value's ToString text with GetItem on the root of the provider's output
		/// structure. A null provider passes.
		/// </summary>
		bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null both for a null reference and for an object that is not a DataProvider, so
		/// callers cannot tell the two apart.
		/// </summary>
		DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}
		#endregion
		#endregion


		/// <summary>
		/// Type information comes from the parent node. A variable without BasedOn, or an attribute
		/// node with no Attribute, gives null. An SDT variable parent returns its TypeInfo
		/// unconditionally, and any other parent throws WebPanelDesignerException.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				VariableNode v = this.Parent as VariableNode;
				if (v.BasedOn == null)
					return null;
				return v.TypeInfo;
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute == null)
					return null;
				return ((AttributeNode)this.Parent).TypeInfo;
			}
			else if (this.Parent is SDTVariableNode)
			{
				return ((SDTVariableNode)this.Parent).TypeInfo;
			}
			throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		/// <summary>
		/// A variable without BasedOn is treated as NUMERIC. An attribute node's type is read from
		/// the Attribute object resolved in the form's model. Any other node kind, SDT variables
		/// included, throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
				return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			else if (node is VariableNode)
			{
				VariableNode v = node as VariableNode;
				if (v.BasedOn == null)
					return eDBType.NUMERIC;
				return v.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			}
			throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		public override int GetHelpPageId()
		{
			return 20028;
		}

	}
}
