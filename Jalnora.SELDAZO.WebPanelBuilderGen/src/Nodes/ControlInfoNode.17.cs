/*
 * Maps the control-info settings of a designer node into the property entries that describe a
 * generated control. Most settings are typed wrappers over the node's shared Properties bag, going
 * through either a ControlInfoProperties definition or a name-keyed
 * GetPropertyValue/SetPropertyValue pair. GetControlInfoProperties dispatches on ControlType to
 * one setter per control type. Each setter adds a "ControlType" entry and, for user controls, a
 * "WebUserControlProperties" XML string built from GetPropertyXml fragments. The numeric-input
 * setter also derives digit counts from the bound typed object and follows its domain chain to
 * find formatting settings.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using System.Text;
using Jalnora.SELDAZO.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons),
        InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode,
        INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Read back by SetLanviRaSuggestControlInfo, which writes it into the suggest control's
        /// XML.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return ControlInfoProperties.NoResultsFoundText.GetValue(Properties); }
            set { ControlInfoProperties.NoResultsFoundText.SetValue(Properties, value); }
        }
        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            // Stored under the literal key "IncludeSearch", so the string must match the stored
            // property name exactly or the value will not round-trip.
            get { return GetPropertyValue<bool>("IncludeSearch"); }
            set { SetPropertyValue("IncludeSearch", value); }
        }
        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return ControlInfoProperties.SearchFieldInviteMessage.GetValue(Properties); }
            set { ControlInfoProperties.SearchFieldInviteMessage.SetValue(Properties, value); }
        }
        /// <summary>
        /// Read with NoResultsFoundText and AddItemCaption when the suggest control's XML is built.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get { return ControlInfoProperties.EnableAddItem.GetValue(Properties); }
            set { ControlInfoProperties.EnableAddItem.SetValue(Properties, value); }
        }
        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get { return ControlInfoProperties.AddItemCaption.GetValue(Properties); }
            set { ControlInfoProperties.AddItemCaption.SetValue(Properties, value); }
        }
        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get { return ControlInfoProperties.NewItemComponent.GetValue(Properties); }
            set { ControlInfoProperties.NewItemComponent.SetValue(Properties, value); }
        }
        /// <summary>
        /// The storage key is "NewItemParameters", not the name of the definition type
        /// NewItemComponentParametersProperty, so renaming the property would change the key.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public ObjectParametersType NewItemParameters
        {
            get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
            set { SetPropertyValue("NewItemParameters", value); }
        }
        /// <summary>
        /// Name-keyed like IncludeSearch; the stored value must be convertible to ToggleStyle by
        /// GetPropertyValue.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get { return GetPropertyValue<ToggleStyle>("ToggleStyle"); }
            set { SetPropertyValue("ToggleStyle", value); }
        }
        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            get { return ControlInfoProperties.SwitchOn.GetValue(Properties); }
            set { ControlInfoProperties.SwitchOn.SetValue(Properties, value); }
        }
        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get { return ControlInfoProperties.SwitchOff.GetValue(Properties); }
            set { ControlInfoProperties.SwitchOff.SetValue(Properties, value); }
        }

        //
        // Masked Input LanviRa (UC 1.0)
        //
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask
        {
            // Copied as-is into the masked-input XML, so the mask text reaches the control
            // unchanged.
            get { return ControlInfoProperties.Mask.GetValue(Properties); }
            set { ControlInfoProperties.Mask.SetValue(Properties, value); }
        }
        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            get { return ControlInfoProperties.IsNumericMask.GetValue(Properties); }
            set { ControlInfoProperties.IsNumericMask.SetValue(Properties, value); }
        }

        /// <summary>
        /// Written with ToString, so the enum member name, not its numeric value, appears in the
        /// XML.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            get { return ControlInfoProperties.Casing.GetValue(Properties); }
            set { ControlInfoProperties.Casing.SetValue(Properties, value); }
        }
        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue
        {
            // Serialized the same way as Casing, as the enum member name.
            get { return ControlInfoProperties.OutputValue.GetValue(Properties); }
            set { ControlInfoProperties.OutputValue.SetValue(Properties, value); }
        }

        //
        // Numeric Input LanviRa (UC 1.0)
        //
        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput
        {
            // Serialized by name with ToString in SetNumericInputControlInfo.
            get { return ControlInfoProperties.DecimalSeparatorInput.GetValue(Properties); }
            set { ControlInfoProperties.DecimalSeparatorInput.SetValue(Properties, value); }
        }

        //
        // Image Region Selector
        //
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            // Unlike the members above, these two carry no NodePropertyDefinition attribute,
            // though they read and write the same Properties bag.
            get { return ControlInfoProperties.ImageRegionsDefinitionDataprovider.GetValue(Properties); }
            set { ControlInfoProperties.ImageRegionsDefinitionDataprovider.SetValue(Properties, value); }
        }
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ControlInfoProperties.ImageRegionsDefinitionDataproviderParameters.GetValue(Properties); }
            set { ControlInfoProperties.ImageRegionsDefinitionDataproviderParameters.SetValue(Properties, value); }
        }

        /// <summary>
        /// Fills the caller's dictionary in place with entries for the current control type; the
        /// caller owns the dictionary and sees the added keys afterwards.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Each case delegates to exactly one setter; the setters use Dictionary.Add, so a
            // dictionary that already holds "ControlType" makes them throw ArgumentException.
            switch (ControlType)
            {
                case LanviRaControlType_Enum.EDIT:
                    SetEditControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.CHECKBOX:
                    SetCheckBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.COMBO:
                    SetComboBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.COMBO_DYNAMIC:
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LISTBOX_DYNAMIC:
                    SetDynamicListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.LISTBOX:
                    SetListBoxControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.RADIO:
                    SetRadioButtonControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.SWITCH:
                    SetSwitchControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.STEPPER:
                    SetStepperControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.DYNAMICCOMBO:
                    SetLanviRaDynamicComboControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.TOGGLE:
                    SetLanviRaToggleControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.SUGGEST:
                    SetLanviRaSuggestControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.MASKEDINPUT:
                    SetMaskedInputControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.NUMERICINPUT:
                    SetNumericInputControlInfo(ref properties);
                    break;
                case LanviRaControlType_Enum.IMAGEREGIONSELECTOR:
                    SetImageRegionSelectorControlInfo(ref properties);
                    break;
                // Any other control type adds nothing and leaves the dictionary as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds only the control type name; the dataprovider properties above are not written here.
        /// </summary>
        private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "SELDAZOImageRegionSelector");
        }

        /// <summary>
        /// Builds a Properties XML document whose children follow the order Class, Mask,
        /// IsNumericMask, OutputValue, Casing.
        /// </summary>
        private void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
            StringBuilder sb = new StringBuilder();
            sb.Append("<Properties>");
            // The Class value comes from GetAttributeClass; the suggest setter below has no Class
            // entry.
            sb.Append(GetPropertyXml("Class", GetAttributeClass()));
            sb.Append(GetPropertyXml("Mask", Mask));
            sb.Append(GetPropertyXml("IsNumericMask", IsNumericMask));
            sb.Append(GetPropertyXml("OutputValue", OutputValue.ToString()));
            sb.Append(GetPropertyXml("Casing", Casing.ToString()));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }

        /// <summary>
        /// Always writes Class and DecimalSeparatorInput; the digit and format entries depend on
        /// the typed object bound to this node.
        /// </summary>
        private void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");
            StringBuilder sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(GetPropertyXml("Class", GetAttributeClass()));
            sb.Append(GetPropertyXml("DecimalSeparatorInput", DecimalSeparatorInput.ToString()));
            // Digit fields are added only when the bound type is NUMERIC; for any other type the
            // XML holds just the two leading entries.
            ITypedObject typedObject = GetTypedObject();
            if (typedObject.Type == eDBType.NUMERIC)
            {
                // Length counts the sign position and the decimals as well as the integer digits.
                // For example, Length 10, Signed, Decimals 2 gives 10 - 1 - 2 = 7 Integers.
                int integers = typedObject.Length;
                if (typedObject.Signed)
                {
                    integers--;
                }
                // Signed and Decimals are written before Integers, because Integers is finished
                // only after the decimals are subtracted.
                sb.Append(GetPropertyXml("Signed", typedObject.Signed));
                sb.Append(GetPropertyXml("Decimals", typedObject.Decimals));
                integers -= typedObject.Decimals;
                sb.Append(GetPropertyXml("Integers", integers));

                // Formatting entries need a knowledge-base object such as an attribute or domain;
                // any other typed object gets only the digit fields.
                if (typedObject is KBObject)
                {
                    KBObject formatObject = typedObject as KBObject;
                    bool basedOnOther;
                    // Walks the DomainBasedOn chain to its root so formatting is read from the
                    // base definition. For example, an attribute based on domain D1, which is
                    // based on D2, moves to D1, then to D2, and stops when D2 has no base.
                    do
                    {
                        // Reset on each pass so the loop ends as soon as neither the attribute
                        // branch nor the domain branch moved to a base object.
                        basedOnOther = false;
                        Jalnora.Genexus.Common.Objects.Attribute attribute = formatObject as Jalnora.Genexus.Common.Objects.Attribute;
                        if (attribute != null && attribute.DomainBasedOn != null)
                        {
                            formatObject = attribute.DomainBasedOn;
                            basedOnOther = true;
                        }
                        else
                        {
                            // Reached when the object is not an attribute or is an attribute with
                            // no base, which ends the walk at an attribute with no domain.
                            Jalnora.Genexus.Common.Objects.Domain domain = formatObject as Jalnora.Genexus.Common.Objects.Domain;
                            if (domain != null && domain.DomainBasedOn != null)
                            {
                                formatObject = domain.DomainBasedOn;
                                basedOnOther = true;
                            }
                        }
                    }
                    while (basedOnOther);

                    // The cast requires the object at the end of the chain to be a
                    // PropertiesObject; the three format values are all read from that object.
                    sb.Append(GetPropertyXml("ThousandsSeparator", ((PropertiesObject)formatObject).GetPropertyValue<bool>("idTHOUSANDSEP")));
                    sb.Append(GetPropertyXml("Prefix", ((PropertiesObject)formatObject).GetPropertyValue<string>("idNUMPREFIX")));
                    // Only "idNUMNUMBERS_ZERO" maps to "Zero"; every other value, including null,
                    // maps to "Blank".
                    sb.Append(GetPropertyXml("LeftFill", ((PropertiesObject)formatObject).GetPropertyValue<string>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO" ? "Zero" : "Blank"));
                }
            }
            // The closing tag is appended on every path, so the XML stays well formed even when no
            // digit or format entries were added.
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }

        /// <summary>
        /// Writes three properties in a fixed order with no Class entry, unlike the masked and
        /// numeric inputs.
        /// </summary>
        private void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");
            StringBuilder sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(GetPropertyXml("EnableAddItem", EnableAddItem));
            sb.Append(GetPropertyXml("NoResultsFoundText", NoResultsFoundText));
            sb.Append(GetPropertyXml("AddItemCaption", AddItemCaption));
            sb.Append("</Properties>");
            // Stored under the same "WebUserControlProperties" key that the other user-control
            // setters use.
            properties.Add("WebUserControlProperties", sb.ToString());
        }
    }
}
