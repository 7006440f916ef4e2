/*
 * Exposes a designer node's control settings as typed properties and turns them, by control type,
 * into entries of a caller-supplied dictionary used for web panel generation. Every property reads
 * or writes the node's shared Properties collection, either through a property definition's static
 * accessor or by a string name. GetControlInfoProperties casts ControlType to the LanviRa enum and
 * passes the dictionary to one Set...ControlInfo method. That method adds a "ControlType" name
 * and, in three of the four methods here, a "WebUserControlProperties" string built as a
 * <Properties> block. The numeric input case also reads the bound type's digits, sign and
 * decimals, and follows attribute and domain links to find formatting settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Delegates;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.UI;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Types;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework.Diagram;
using Jalnora.SELDAZO.ObjectDesigner.Diagram;
using Artech.GXplorer.Common.Diagram;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {

        /// <summary>
        /// Feeds the NoResultsFoundText entry that the suggest control writes below.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Property.GetValue(Properties); }
            set { NoResultsFoundTextProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// Read and written by the name "IncludeSearch" instead of through the definition's
        /// accessor, so this string has to stay equal to the name the value is stored under. If
        /// only one side is renamed, the getter and setter reach a different entry.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            get { return GetPropertyValue<bool>("IncludeSearch"); }
            set { SetPropertyValue("IncludeSearch", value); }
        }

        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Property.GetValue(Properties); }
            set { SearchFieldInviteMessageProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// Together with AddItemCaption below, this is written into the suggest control's
        /// properties block.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get { return EnableAddItemProperty.Property.GetValue(Properties); }
            set { EnableAddItemProperty.Property.SetValue(Properties, value); }
        }

        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Property.GetValue(Properties); }
            set { AddItemCaptionProperty.Property.SetValue(Properties, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get { return NewItemComponentProperty.Property.GetValue(Properties); }
            set { NewItemComponentProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// Accessed by name like IncludeSearch. The key "NewItemParameters" differs from the
        /// definition type's name, so the string key is what counts here.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public ObjectParametersType NewItemParameters
        {
            get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
            set { SetPropertyValue("NewItemParameters", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get { return GetPropertyValue<ToggleStyle>("ToggleStyle"); }
            set { SetPropertyValue("ToggleStyle", value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            get { return SwitchOnProperty.Property.GetValue(Properties); }
            set { SwitchOnProperty.Property.SetValue(Properties, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get { return SwitchOffProperty.Property.GetValue(Properties); }
            set { SwitchOffProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// Mask, IsNumericMask, Casing and OutputValue are the settings emitted by the masked input
        /// case.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask
        {
            get { return MaskProperty.Property.GetValue(Properties); }
            set { MaskProperty.Property.SetValue(Properties, value); }
        }

        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            get { return IsNumericMaskProperty.Property.GetValue(Properties); }
            set { IsNumericMaskProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// Casing and OutputValue are written with ToString, so the generated block holds the enum
        /// member names.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            get { return CasingProperty.Property.GetValue(Properties); }
            set { CasingProperty.Property.SetValue(Properties, value); }
        }

        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue
        {
            get { return OutputValueProperty.Property.GetValue(Properties); }
            set { OutputValueProperty.Property.SetValue(Properties, value); }
        }


        /// <summary>
        /// Emitted by the numeric input case through ToString, before any type-derived entries.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput
        {
            get { return DecimalSeparatorInputProperty.Property.GetValue(Properties); }
            set { DecimalSeparatorInputProperty.Property.SetValue(Properties, value); }
        }

        /// <summary>
        /// These two properties carry no NodePropertyDefinition attribute, unlike the properties
        /// above, though they use the same static-accessor pattern.
        /// </summary>
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get { return ImageRegionsDefinitionDataproviderProperty.Property.GetValue(Properties); }
            set { ImageRegionsDefinitionDataproviderProperty.Property.SetValue(Properties, value); }
        }

        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ImageRegionsDefinitionDataproviderParametersProperty.Property.GetValue(Properties); }
            set { ImageRegionsDefinitionDataproviderParametersProperty.Property.SetValue(Properties, value); }
        }


        /// <summary>
        /// The dictionary's reference is shared with the caller, so every entry added by the chosen
        /// method is visible to the caller after the call.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Control types without a case here add nothing, and the dictionary comes back
            // unchanged.
            switch ((LanviRaControlType_Enum)ControlType)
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
                case LanviRaControlType_Enum.LanviRaSuggest:
                    SetLanviRaSuggestControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.MaskedInput:
                    SetMaskedInputControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.NumericInput:
                    SetNumericInputControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LanviRaImageRegionSelector:
                    SetImageRegionSelectorControlInfo(ref properties);
                    break;
            }
        }

        /// <summary>
        /// Adds only the control type name, with no WebUserControlProperties block.
        /// </summary>
        private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
        {
            // Dictionary.Add throws ArgumentException when the key already exists, so the
            // dictionary must not already hold "ControlType". The same applies to every method
            // here and to "WebUserControlProperties".
            properties.Add("ControlType", "SELDAZOImageRegionSelector");
        }

        private void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");

            // Entries appear in the block in the order they are appended, between the opening and
            // closing Properties tags.
            StringBuilder webBuilder = new StringBuilder();
            webBuilder.Append("<Properties>");
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("Class", GetAttributeClass()));
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("Mask", Mask));
            webBuilder.Append(WebPanelGeneratorHelper.GetLogicalValueStringProperty("IsNumericMask", IsNumericMask));
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("OutputValue", OutputValue.ToString()));
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("Casing", Casing.ToString()));
            webBuilder.Append("</Properties>");

            properties.Add("WebUserControlProperties", webBuilder.ToString());
        }

        private void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
        {
            // The properties block always starts with Class and DecimalSeparatorInput. The other
            // entries depend on the bound type.
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");

            StringBuilder webBuilder = new StringBuilder();
            KBObject kbObject;
            ITypedObject type;
            int numberOfCaracteres = 0;
            webBuilder.Append("<Properties>");
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("Class", GetAttributeClass()));
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("DecimalSeparatorInput", DecimalSeparatorInput.ToString()));

            // The typed object supplies the database type, digit count, sign and decimals used for
            // the numeric entries.
            type = GetTypedObject();

            // For a non-numeric type, no Signed, Decimals, Integers or formatting entries are
            // written. The block then holds only Class and DecimalSeparatorInput.
            if (type.GetDBType() == eDBType.NUMERIC)
            {
                // Integers is worked out as total digits, minus one if signed, minus decimals. For
                // example, 10 digits, signed, with 2 decimals gives 10 - 1 - 2 = 7.
                numberOfCaracteres = type.GetNumberOfDigits();
                if (type.IsSigned())
                {
                    numberOfCaracteres--;
                }
                webBuilder.Append(WebPanelGeneratorHelper.GetLogicalValueStringProperty("Signed", type.IsSigned()));

                int decimals = type.GetNumberOfDecimals();

                // Decimals and Integers are numeric counts, yet they pass through the same helper
                // used for logical values.
                webBuilder.Append(WebPanelGeneratorHelper.GetLogicalValueStringProperty("Decimals", decimals));
                numberOfCaracteres = numberOfCaracteres - decimals;
                webBuilder.Append(WebPanelGeneratorHelper.GetLogicalValueStringProperty("Integers", numberOfCaracteres));

                // If the typed object is not a KBObject, ThousandsSeparator, Prefix and LeftFill
                // are left out of the block.
                kbObject = type as KBObject;
                if (kbObject != null)
                {
                    // Walks from an attribute to its domain, and from a domain to its base type,
                    // again and again until neither step applies. The formatting properties are
                    // then read from the last object reached, not from the starting one. For
                    // example, an attribute based on domain D, whose base type is E, ends at E.
                    bool resolved = true;
                    while (resolved)
                    {
                        resolved = false;
                        Jalnora.Genexus.Common.Objects.Attribute attribute = kbObject as Jalnora.Genexus.Common.Objects.Attribute;
                        if (attribute != null && attribute.Domain != null)
                        {
                            kbObject = attribute.Domain;
                            resolved = true;
                        }
                        else
                        {
                            Domain domain = kbObject as Domain;
                            if (domain != null && domain.BaseType != null)
                            {
                                // The base type is cast straight to KBObject. Any other type here
                                // raises InvalidCastException.
                                kbObject = (KBObject)domain.BaseType;
                                resolved = true;
                            }
                        }
                    }

                    // These lookups use the property ids "idTHOUSANDSEP" and "idNUMPREFIX" on the
                    // resolved object.
                    webBuilder.Append(WebPanelGeneratorHelper.GetLogicalValueStringProperty("ThousandsSeparator", kbObject.GetPropertyValue<bool>("idTHOUSANDSEP")));
                    webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("Prefix", kbObject.GetPropertyValue<string>("idNUMPREFIX")));

                    // Only the exact value "idNUMNUMBERS_ZERO" gives a zero fill. Any other value,
                    // null included, falls through to "Blank".
                    switch (kbObject.GetPropertyValue<string>("idNUMNUMBERS"))
                    {
                        case "idNUMNUMBERS_ZERO":
                            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("LeftFill", "Zero"));
                            break;
                        default:
                            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("LeftFill", "Blank"));
                            break;
                    }
                }
            }

            // The closing tag is appended on every path, so the block stays balanced even when the
            // numeric section is skipped.
            webBuilder.Append("</Properties>");

            properties.Add("WebUserControlProperties", webBuilder.ToString());
        }


        /// <summary>
        /// Unlike the masked and numeric cases, the suggest block carries no Class entry. It holds
        /// only the add-item flag, the no-results text and the add-item caption.
        /// </summary>
        private void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");

            StringBuilder webBuilder = new StringBuilder();
            webBuilder.Append("<Properties>");

            // EnableAddItem is written through the logical-value helper, while the two text
            // settings use the plain string helper.
            webBuilder.Append(WebPanelGeneratorHelper.GetLogicalValueStringProperty("EnableAddItem", EnableAddItem));
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("NoResultsFoundText", NoResultsFoundText));
            webBuilder.Append(WebPanelGeneratorHelper.GetStringProperty("AddItemCaption", AddItemCaption));

            webBuilder.Append("</Properties>");

            properties.Add("WebUserControlProperties", webBuilder.ToString());
        }
    }
}
