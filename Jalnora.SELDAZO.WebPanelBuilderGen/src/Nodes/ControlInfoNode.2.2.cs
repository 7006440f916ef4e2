/*
 * Builds the generator-facing description of a single form control for the web panel designer.
 * GetControlInfoProperties reads the node's ControlType and hands the caller's dictionary to one
 * of the Set…ControlInfo methods. Each of these adds a "ControlType" entry naming the control.
 * Some also add a "WebUserControlProperties" string, built from WriteAttribute fragments wrapped
 * in a Properties element. The properties at the top of the class supply those values. Most go
 * through the singleton Instance of their property definition; a few are stored under string keys
 * on the node.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Text;
using Jalnora.Architecture.Common.Core;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Design.DataProviders;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Columns;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Factories;
using Jalnora.Common.Properties;
using Jalnora.Common.Serialization;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Relationships;
using Jalnora.SELDAZO.ObjectDesigner.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Selection;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIDesigner.FormDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIDesigner.FormDesigner.Host;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIDesigner.LayoutDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node is registered under the name ControlInfo, with an icon from the LanviRa icons
	/// resource type and its internal name hidden. ImageProperties names ControlType as the
	/// property tied to its image.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
	{
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get { return NoResultsFoundTextProperty.Instance.GetValue(this); }
			set { NoResultsFoundTextProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			// The value is read by the string key "IncludeSearch" rather than through the
			// definition's Instance, so the key must stay identical in the getter and the setter.
			get { return GetPropertyValue<bool>("IncludeSearch"); }
			// The bool is boxed so that the generic object overload of
			// SetPropertyValueWithoutResetNode can be used.
			set { object boxedValue = value; SetPropertyValueWithoutResetNode<object>(this, "IncludeSearch", boxedValue); }
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return SearchFieldInviteMessageProperty.Instance.GetValue(this); }
			set { SearchFieldInviteMessageProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get { return EnableAddItemProperty.Instance.GetValue(this); }
			set { EnableAddItemProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get { return AddItemCaptionProperty.Instance.GetValue(this); }
			set { AddItemCaptionProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get { return NewItemComponentProperty.Instance.GetValue(this); }
			set { NewItemComponentProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			// The stored key is "NewItemParameters", not the name of the definition class, and the
			// setter below relies on that same key.
			get { return GetPropertyValue<ObjectParametersType>("NewItemParameters");}
			set { object boxedValue = value; SetPropertyValueWithoutResetNode <object>(this, "NewItemParameters", boxedValue); }
		}

		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get { return GetPropertyValue<ToggleStyle>("ToggleStyle"); }
			set { object boxedValue = value; SetPropertyValueWithoutResetNode<object>(this, "ToggleStyle", boxedValue); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
		public string SwitchOn
		{
			get { return SwitchOnProperty.Instance.GetValue(this); }
			set { SwitchOnProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
		public string SwitchOff
		{
			get { return SwitchOffProperty.Instance.GetValue(this); }
			set { SwitchOffProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(MaskProperty))]
		public string Mask
		{
			get { return MaskProperty.Instance.GetValue(this); }
			set { MaskProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get { return IsNumericMaskProperty.Instance.GetValue(this); }
			set { IsNumericMaskProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CasingProperty))]
		public CasingValue Casing
		{
			get { return CasingProperty.Instance.GetValue(this); }
			set { CasingProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
		public OutputValue OutputValue
		{
			get { return OutputValueProperty.Instance.GetValue(this); }
			set { OutputValueProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get { return DecimalSeparatorInputProperty.Instance.GetValue(this); }
			set { DecimalSeparatorInputProperty.Instance.SetValue(this, value); }
		}


		/// <summary>
		/// These two are read and written through their definitions' Instance like most properties
		/// above, but they carry no NodePropertyDefinition attribute.
		/// </summary>
		public KBObjectReference ImageRegionsDefinitionDataprovider { get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this); } set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this, value); } }
		public ObjectParametersType ImageRegionsDefinitionDataproviderParameters { get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this); } set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this, value); } }


		/// <summary>
		/// Fills properties for the current ControlType. A type with no case here, for example a
		/// plain text control not listed, leaves the dictionary unchanged. Because Dictionary.Add
		/// throws on a duplicate key, the dictionary must not already contain "ControlType" or
		/// "WebUserControlProperties" when the branch adds them.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (ControlType)
			{
				case LanviRaControlType_Enum.Edit:
					// Passing by ref means a callee that reassigned properties would only change
					// this method's parameter, not the caller's dictionary; the callees shown here
					// only add entries.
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
				case LanviRaControlType_Enum.Stepper:
					SetStepperControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DynamicComboBoxLanviRa:
					SetLanviRaDynamicComboControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ToggleLanviRa:
					SetLanviRaToggleControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.SuggestLanviRa:
					SetLanviRaSuggestControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.MaskedInputLanviRa:
					SetMaskedInputControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.NumericInputLanviRa:
					SetNumericInputControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ImageRegionSelector:
					SetImageRegionSelectorControlInfo(ref properties);
					break;
			}
		}

		private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
		{
			// Only the control type name is added here; no WebUserControlProperties string is
			// produced for this selector.
			properties.Add("ControlType", "SELDAZOImageRegionSelector");
		}

		void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
			var builder = new StringBuilder();
			builder.Append("<Properties>");
			// Masked and numeric input both start with the Class attribute from GetAttributeClass;
			// the suggest control does not write one.
			builder.Append(WriteAttribute("Class", GetAttributeClass()));
			builder.Append(WriteAttribute("Mask", Mask));
			builder.Append(WriteAttribute("IsNumericMask", IsNumericMask));
			// Enum-valued settings are written by their ToString name, so renaming an enum member
			// changes the generated text.
			builder.Append(WriteAttribute("OutputValue", OutputValue.ToString()));
			builder.Append(WriteAttribute("Casing", Casing.ToString()));
			builder.Append("</Properties>");
			properties.Add("WebUserControlProperties", builder.ToString());
		}

		void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");
			var builder = new StringBuilder();
			builder.Append("<Properties>");
			builder.Append(WriteAttribute("Class", GetAttributeClass()));
			builder.Append(WriteAttribute("DecimalSeparatorInput", DecimalSeparatorInput.ToString()));

			// For any non-numeric type only Class and DecimalSeparatorInput are written, and the
			// Properties element closes right after them.
			ITypedObject typedObject = GetTypedObject();
			if (typedObject.Type == eDBType.NUMERIC)
			{
				// The stored length covers every position, so the sign and the decimals are
				// subtracted to get the integer digits. For example, Length 10, Signed, Decimals 2
				// gives 10 − 1 − 2 = 7 Integers; an unsigned Length 5 with Decimals 0 gives 5.
				int length = typedObject.Length;
				if (typedObject.Signed)
				{
					length--;
				}
				builder.Append(WriteAttribute("Signed", typedObject.Signed));
				builder.Append(WriteAttribute("Decimals", typedObject.Decimals));
				length -= typedObject.Decimals;
				builder.Append(WriteAttribute("Integers", length));

				// The formatting settings below are read only when the typed object is a KB
				// object; otherwise they are omitted from the output.
				KBObject kbObject = typedObject as KBObject;
				if (kbObject != null)
				{
					// Follows the base chain: an attribute moves to the domain it is based on, and
					// a domain moves to the domain it is based on. The walk stops at the first
					// object with neither.
					while (true)
					{
						Attribute attribute = kbObject as Attribute;
						if (attribute != null && attribute.DomainBasedOn != null)
						{
							kbObject = attribute.DomainBasedOn;
							continue;
						}
						Domain domain = kbObject as Domain;
						if (domain != null && domain.BasedOn != null)
						{
							kbObject = domain.BasedOn;
							continue;
						}
						break;
					}

					// The formatting properties are read from the end of the chain, so a base
					// domain's settings are the ones written, not the attribute's own.
					var propertiesObject = kbObject as PropertiesObject;
					builder.Append(WriteAttribute("ThousandsSeparator", propertiesObject.GetPropertyValue<bool>("idTHOUSANDSEP")));
					builder.Append(WriteAttribute("Prefix", propertiesObject.GetPropertyValue<string>("idNUMPREFIX")));
					// LeftFill is "Zero" only when idNUMNUMBERS equals the zero option; any other
					// value, including null, yields "Blank".
					builder.Append(WriteAttribute("LeftFill",
						((propertiesObject.GetPropertyValue<string>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO") ? "Zero" : "Blank")));
				}
			}
			// The closing tag is appended on every path, so the string is always wrapped in
			// Properties even when the numeric block was skipped.
			builder.Append("</Properties>");
			properties.Add("WebUserControlProperties", builder.ToString());
		}
		void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
		{
			// The Suggest control writes just three values: whether adding an item is enabled, the
			// text shown when nothing matches, and the add-item caption. NewItemComponent and its
			// parameters are not written here.
			properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");
			var builder = new StringBuilder();
			builder.Append("<Properties>");
			builder.Append(WriteAttribute("EnableAddItem", EnableAddItem));
			builder.Append(WriteAttribute("NoResultsFoundText", NoResultsFoundText));
			builder.Append(WriteAttribute("AddItemCaption", AddItemCaption));
			builder.Append("</Properties>");
			properties.Add("WebUserControlProperties", builder.ToString());
		}
	}
}
