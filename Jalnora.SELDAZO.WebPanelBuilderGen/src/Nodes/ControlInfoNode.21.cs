/*
 * Converts a control's design-time settings into the entries a web panel builder reads, within one
 * part of the partial ControlInfo node class. The typed properties read and write the node's
 * Properties bag, either through static property-definition helpers or by name through
 * GetPropertyValue and SetPropertyValue. GetControlInfoProperties picks a writer by ControlType.
 * Each writer shown adds a display name under "ControlType", and user controls with settings also
 * get a "WebUserControlProperties" string wrapped in <Properties> tags and built with
 * PropertiesFormats helpers. The numeric input writer also reads the bound typed object and
 * follows its domain chain to find formatting flags.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Environment;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using K2B.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Written verbatim into the Suggest control's settings as NoResultsFoundText.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get
            {
                return NoResultsFoundText_Property.GetValue(Properties);
            }
            set
            {
                NoResultsFoundText_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Stored under the literal key "IncludeSearch", so renaming the property does not rename
        /// the stored value; the getter and setter strings must stay in step.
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
                return SearchFieldInviteMessage_Property.GetValue(Properties);
            }
            set
            {
                SearchFieldInviteMessage_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Serialized as a Boolean entry in the Suggest control's settings.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get
            {
                return EnableAddItem_Property.GetValue(Properties);
            }
            set
            {
                EnableAddItem_Property.SetValue(Properties, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get
            {
                return AddItemCaption_Property.GetValue(Properties);
            }
            set
            {
                AddItemCaption_Property.SetValue(Properties, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get
            {
                return NewItemComponent_Property.GetValue(Properties);
            }
            set
            {
                NewItemComponent_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// The bag key is "NewItemParameters", not the definition type's name, so the key string
        /// and any reader of it must match.
        /// </summary>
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
        /// Read and written by name, like IncludeSearch, so the key string must match the value the
        /// bag holds.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get
            {
                return GetPropertyValue<ToggleStyle>("ToggleStyle");
            }
            set
            {
                SetPropertyValue("ToggleStyle", value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            get
            {
                return SwitchOn_Property.GetValue(Properties);
            }
            set
            {
                SwitchOn_Property.SetValue(Properties, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get
            {
                return SwitchOff_Property.GetValue(Properties);
            }
            set
            {
                SwitchOff_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Passed unchanged into the Masked Input settings; IsNumericMask travels with it as a
        /// separate Boolean.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask
        {
            get
            {
                return Mask_Property.GetValue(Properties);
            }
            set
            {
                Mask_Property.SetValue(Properties, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            get
            {
                return IsNumericMask_Property.GetValue(Properties);
            }
            set
            {
                IsNumericMask_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Serialized through ToString, so the enum member name becomes the text the control
        /// receives.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            get
            {
                return Casing_Property.GetValue(Properties);
            }
            set
            {
                Casing_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Also serialized through ToString into the Masked Input settings.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue
        {
            get
            {
                return OutputValue_Property.GetValue(Properties);
            }
            set
            {
                OutputValue_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Written into the Numeric Input settings as its enum member name.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput
        {
            get
            {
                return DecimalSeparatorInput_Property.GetValue(Properties);
            }
            set
            {
                DecimalSeparatorInput_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Unlike the properties above, this one and the next carry no NodePropertyDefinition
        /// attribute; they still go through the same Properties bag.
        /// </summary>
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get
            {
                return ImageRegionsDefinitionDataprovider_Property.GetValue(Properties);
            }
            set
            {
                ImageRegionsDefinitionDataprovider_Property.SetValue(Properties, value);
            }
        }

        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get
            {
                return ImageRegionsDefinitionDataproviderParameters_Property.GetValue(Properties);
            }
            set
            {
                ImageRegionsDefinitionDataproviderParameters_Property.SetValue(Properties, value);
            }
        }

        /// <summary>
        /// Fills the caller's dictionary with the entries for this node's ControlType. A
        /// ControlType with no case leaves the dictionary unchanged. Each writer uses
        /// Dictionary.Add, so a dictionary that already holds "ControlType" or
        /// "WebUserControlProperties" makes the call throw ArgumentException. The writers only add
        /// entries and never replace the reference, so the caller sees the additions whether or not
        /// ref is used.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<String, Object> properties)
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
                case LanviRaControlType_Enum.PromptedListBox:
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
                case LanviRaControlType_Enum.LanviRaDynamicCombo_UC_1_0:
                    SetLanviRaDynamicComboControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LanviRaToggle_UC_1_0:
                    SetLanviRaToggleControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LanviRaSuggest_UC_1_0:
                    SetLanviRaSuggestControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.MaskedInput_LanviRa_UC_1_0:
                    SetMaskedInputControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.NumericInput_LanviRa:
                    SetNumericInputControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.K2BImageRegionSelector_UC_1_0:
                    SetImageRegionSelectorControlInfo(ref properties);
                    break;

            }
        }

        /// <summary>
        /// Adds only the control type name, with no WebUserControlProperties entry.
        /// </summary>
        private void SetImageRegionSelectorControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", "K2BImageRegionSelector");
        }

        /// <summary>
        /// Builds the Masked Input settings in a fixed order: Class, Mask, IsNumericMask,
        /// OutputValue, Casing. GetAttributeClass supplies the class value.
        /// </summary>
        private void SetMaskedInputControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
            StringBuilder uCProperties = new StringBuilder();
            uCProperties.Append("<Properties>");
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("Class", GetAttributeClass()));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("Mask", this.Mask));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.Boolean("IsNumericMask", this.IsNumericMask));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("OutputValue", this.OutputValue.ToString()));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("Casing", this.Casing.ToString()));
            uCProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", uCProperties.ToString());
        }

        /// <summary>
        /// Builds the Numeric Input settings. Class and DecimalSeparatorInput are always written.
        /// The digit layout is written only when the bound type is NUMERIC, and the formatting
        /// flags only when that type is also a KBObject. For any other type, the string holds just
        /// the first two entries.
        /// </summary>
        private void SetNumericInputControlInfo(ref Dictionary<String, Object> properties)
        {
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");
            StringBuilder uCProperties = new StringBuilder();
            uCProperties.Append("<Properties>");
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("Class", GetAttributeClass()));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("DecimalSeparatorInput", this.DecimalSeparatorInput.ToString()));
            // The typed object supplies the length, sign and decimals that define the digit split
            // below.
            ITypedObject typedObject = GetTypedObject();
            if (typedObject.Type == eDBType.NUMERIC)
            {
                // Integers = Length minus one for the sign, minus Decimals. For example, Length
                // 10, Signed, Decimals 2 gives 10 - 1 - 2 = 7, and the same field unsigned gives
                // 10 - 2 = 8.
                int integers = typedObject.Length;
                if (typedObject.Signed)
                {
                    integers--;
                }
                uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.Boolean("Signed", typedObject.Signed));
                uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.Integer("Decimals", typedObject.Decimals));
                // Decimals are subtracted after the Signed and Decimals entries are appended. This
                // order only affects the local count, not the output order.
                integers -= typedObject.Decimals;
                uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.Integer("Integers", integers));

                // Formatting flags live on KB objects, so a typed object that is not a KBObject
                // contributes no ThousandsSeparator, Prefix or LeftFill entries.
                if (typedObject is KBObject)
                {
                    KBObject kbObject = typedObject as KBObject;
                    bool baseFound;
                    // Walks from an attribute to its domain and then through each BasedOn domain
                    // until neither link is set. The flags are read from the last object reached.
                    // An attribute without a domain is read directly.
                    do
                    {
                        baseFound = false;
                        if (kbObject is Jalnora.Genexus.Common.Objects.Attribute && (kbObject as Jalnora.Genexus.Common.Objects.Attribute).Domain != null)
                        {
                            kbObject = (kbObject as Jalnora.Genexus.Common.Objects.Attribute).Domain;
                            baseFound = true;
                        }
                        else if (kbObject is Jalnora.Genexus.Common.Objects.Domain && (kbObject as Jalnora.Genexus.Common.Objects.Domain).BasedOn != null)
                        {
                            kbObject = (kbObject as Jalnora.Genexus.Common.Objects.Domain).BasedOn;
                            baseFound = true;
                        }
                    }
                    while (baseFound);

                    // These three values come from the base object found above, not from the bound
                    // attribute itself.
                    uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.Boolean("ThousandsSeparator", kbObject.GetPropertyValue<bool>("idTHOUSANDSEP")));
                    uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("Prefix", kbObject.GetPropertyValue<String>("idNUMPREFIX")));
                    // LeftFill is "Zero" only when idNUMNUMBERS equals idNUMNUMBERS_ZERO. Any
                    // other value, including null, which string.Equals accepts, gives "Blank".
                    uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("LeftFill", string.Equals(kbObject.GetPropertyValue<String>("idNUMNUMBERS"), "idNUMNUMBERS_ZERO") ? "Zero" : "Blank"));
                }
            }
            // The closing tag is appended on every path, so the string is a complete <Properties>
            // block even when the numeric branch is skipped.
            uCProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", uCProperties.ToString());
        }

        /// <summary>
        /// Builds the Suggest settings from EnableAddItem, NoResultsFoundText and AddItemCaption.
        /// Unlike the Masked Input and Numeric Input writers, it adds no Class entry.
        /// </summary>
        private void SetLanviRaSuggestControlInfo(ref Dictionary<String, Object> properties)
        {
            StringBuilder uCProperties;
            properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");
            uCProperties = new StringBuilder();
            uCProperties.Append("<Properties>");
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.Boolean("EnableAddItem", this.EnableAddItem));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("NoResultsFoundText", NoResultsFoundText));
            uCProperties.Append(WebPanelBuilderProperties.PropertiesFormats.String("AddItemCaption", AddItemCaption));
            uCProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", uCProperties.ToString());
        }
    }
}
