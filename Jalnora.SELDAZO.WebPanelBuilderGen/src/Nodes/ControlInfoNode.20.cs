/*
 * Holds a control-info node's settings as typed properties and turns them into generation
 * properties for the node's control type. Most properties read and write through a
 * property-definition singleton against K2BPropertyBag. A few use the base class's name-keyed
 * GetPropertyValue/SetPropertyValue instead. GetControlInfoProperties picks one Set...ControlInfo
 * method by ControlType, and that method adds entries to the caller's dictionary. The
 * masked-input, numeric-input and suggest methods also add a "WebUserControlProperties" text made
 * of a Properties block with one ControlInfoProperty line per setting. Dictionary.Add throws on an
 * existing key, so the dictionary passed in must not already hold "ControlType" or
 * "WebUserControlProperties".
 */
using System;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Patterns;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyValueConverters;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.DataAccess.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		#region Generic properties
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			// The value lives in K2BPropertyBag, so it is read and written through the shared
			// NoResultsFoundTextProperty instance rather than a field on the node.
			get { return NoResultsFoundTextProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { NoResultsFoundTextProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			// This property goes through the base class's name-keyed accessors, so the string key
			// must match the property name exactly or the get and set will use different entries.
			get { return base.GetPropertyValue<bool>("IncludeSearch"); }
			set { this.SetPropertyValue("IncludeSearch", value); }
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { SearchFieldInviteMessageProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get { return EnableAddItemProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { EnableAddItemProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get { return AddItemCaptionProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { AddItemCaptionProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get { return NewItemComponentProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { NewItemComponentProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			// As with IncludeSearch, the key "NewItemParameters" must stay equal in the getter and
			// the setter.
			get { return base.GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
			set { this.SetPropertyValue("NewItemParameters", value); }
		}

		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get { return base.GetPropertyValue<ToggleStyle>("ToggleStyle"); }
			set { this.SetPropertyValue("ToggleStyle", value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
		public string SwitchOn
		{
			get { return SwitchOnProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { SwitchOnProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
		public string SwitchOff
		{
			get { return SwitchOffProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { SwitchOffProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(MaskProperty))]
		public string Mask
		{
			get { return MaskProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { MaskProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get { return IsNumericMaskProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { IsNumericMaskProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CasingProperty))]
		public CasingValue Casing
		{
			get { return CasingProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { CasingProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
		public OutputValue OutputValue
		{
			get { return OutputValueProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { OutputValueProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get { return DecimalSeparatorInputProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { DecimalSeparatorInputProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

		/// <summary>
		/// Unlike the properties above, this one has no NodePropertyDefinition attribute, but it is
		/// still stored in K2BPropertyBag.
		/// </summary>
		public KBObjectReference ImageRegionsDefinitionDataprovider
		{
			get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.K2BPropertyBag, value); }
		}

        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
			get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.K2BPropertyBag); }
			set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.K2BPropertyBag, value); }
        }

		/// <summary>
		/// Control types with no case here fall to the default branch and add nothing, which leaves
		/// the dictionary unchanged.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
			switch (ControlType)
			{
				case LanviRaControlType_Enum.TextBox:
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

				case LanviRaControlType_Enum.StepperControl:
					SetStepperControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.LanviRaDynamicCombo:
					SetLanviRaDynamicComboControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.LanviRaToggle:
					SetLanviRaToggleControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.LanviRaSuggest:
					SetLanviRaSuggestControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.LanviRaMaskedInput:
					SetMaskedInputControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.LanviRaNumericInput:
					SetNumericInputControlInfo(ref properties);
					break;

				case LanviRaControlType_Enum.K2BImageRegionSelector:
					SetImageRegionSelectorControlInfo(ref properties);
					break;

				default:
					break;
			}
		}

		void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
        {
			// Only the control type name is added, with no WebUserControlProperties block.
			properties.Add("ControlType", "K2BImageRegionSelector");
		}

		void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
        {
			// Add throws ArgumentException if "ControlType" is already present, so this must run
			// once per fresh dictionary.
			properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
			StringBuilder editControlInfo;
			editControlInfo = new StringBuilder();
			// The Properties block gets one line per setting, in the order they are appended here.
			editControlInfo.AppendLine("<Properties>");
			editControlInfo.AppendLine(ControlInfoProperty("Class", GetAttributeClass()));
			editControlInfo.AppendLine(ControlInfoProperty("Mask", Mask));
			editControlInfo.AppendLine(ControlInfoProperty("IsNumericMask", IsNumericMask));
			// Enum settings are written by their ToString name, not their numeric value.
			editControlInfo.AppendLine(ControlInfoProperty("OutputValue", OutputValue.ToString()));
			editControlInfo.AppendLine(ControlInfoProperty("Casing", Casing.ToString()));
			editControlInfo.AppendLine("</Properties>");
			properties.Add("WebUserControlProperties", editControlInfo.ToString());
		}

		void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
        {
			properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");
			StringBuilder editControlInfo;
			editControlInfo = new StringBuilder();
			editControlInfo.AppendLine("<Properties>");
			editControlInfo.AppendLine(ControlInfoProperty("Class", GetAttributeClass()));
			editControlInfo.AppendLine(ControlInfoProperty("DecimalSeparatorInput", DecimalSeparatorInput.ToString()));
			ITypedObject typedObject = GetTypedObject();
			// Only numeric types get the Signed, Decimals, Integers and formatting lines. For any
			// other type the block holds just Class and DecimalSeparatorInput.
			if (typedObject.Type == eDBType.NUMERIC)
			{
				// Integers is the total length minus one position for the sign, minus the
				// decimals. For example, Length 10, signed, with 2 decimals gives 10 - 1 - 2 = 7.
				int writtenInt = typedObject.Length;
				if (typedObject.Signed)
				{
					writtenInt--;
				}
				editControlInfo.AppendLine(ControlInfoProperty("Signed", typedObject.Signed));
				editControlInfo.AppendLine(ControlInfoProperty("Decimals", typedObject.Decimals));
				writtenInt -= typedObject.Decimals;
				editControlInfo.AppendLine(ControlInfoProperty("Integers", writtenInt));
				// The formatting lookups below run only when the typed object is itself a
				// KBObject. Otherwise the numeric block ends after Integers.
				KBObject kbo = typedObject as KBObject;
				if (kbo != null)
				{
					bool basedOnFound;
					// This walks the based-on chain: from an attribute to its DomainBasedOn, and
					// from a domain to its BasedOn. For an attribute based on domain D1, which is
					// based on D2, kbo ends as D2, so formatting is read from the last object in
					// the chain.
					do
					{
						// The flag is reset on each pass, so the loop stops at the first object
						// that is neither an attribute with a DomainBasedOn nor a domain with a
						// BasedOn.
						basedOnFound = false;
						Jalnora.Genexus.Common.Objects.Attribute attribute = kbo as Jalnora.Genexus.Common.Objects.Attribute;
						Domain domain = kbo as Domain;
						if (attribute != null && attribute.DomainBasedOn != null)
						{
							kbo = attribute.DomainBasedOn;
							basedOnFound = true;
						}
						else if (domain != null && domain.BasedOn != null)
						{
							kbo = domain.BasedOn;
							basedOnFound = true;
						}
					}
					while (basedOnFound);
					// These three settings come from kbo after the walk, not from the original
					// typed object.
					editControlInfo.AppendLine(ControlInfoProperty("ThousandsSeparator", kbo.GetPropertyValue<bool>("idTHOUSANDSEP")));
					editControlInfo.AppendLine(ControlInfoProperty("Prefix", kbo.GetPropertyValue<string>("idNUMPREFIX")));
					// LeftFill is "Zero" only when idNUMNUMBERS equals "idNUMNUMBERS_ZERO". Any
					// other value, including null, gives "Blank".
					editControlInfo.AppendLine(ControlInfoProperty("LeftFill", (kbo.GetPropertyValue<string>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO") ? "Zero" : "Blank"));
				}
			}
			// The closing tag is appended on every path, so the block stays balanced even when the
			// numeric section is skipped.
			editControlInfo.AppendLine("</Properties>");
			properties.Add("WebUserControlProperties", editControlInfo.ToString());
		}

		void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
        {
			// The suggest control writes only EnableAddItem, NoResultsFoundText and
			// AddItemCaption. IncludeSearch and SearchFieldInviteMessage are not part of this
			// block.
			properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");
			StringBuilder editControlInfo;
			editControlInfo = new StringBuilder();
			editControlInfo.AppendLine("<Properties>");
			editControlInfo.AppendLine(ControlInfoProperty("EnableAddItem", EnableAddItem));
			editControlInfo.AppendLine(ControlInfoProperty("NoResultsFoundText", NoResultsFoundText));
			editControlInfo.AppendLine(ControlInfoProperty("AddItemCaption", AddItemCaption));
			editControlInfo.AppendLine("</Properties>");
			properties.Add("WebUserControlProperties", editControlInfo.ToString());
		}

		#endregion
	}
}
