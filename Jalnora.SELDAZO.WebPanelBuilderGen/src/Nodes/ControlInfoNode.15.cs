/*
 * Turns a control-info node's settings into the entries read for that control.
 * GetControlInfoProperties picks a writer from ControlType, and each writer adds a "ControlType"
 * name to the caller's dictionary. User-control writers also add a "WebUserControlProperties" text
 * built with StringBuilder.Add calls between "<Properties>" and "</Properties>". The typed
 * properties declared here store their values through property-definition classes on the node, and
 * the writers read them back when called. The numeric-input writer also inspects the edited item's
 * data type and follows Attribute and Domain base links to reach the object whose formatting
 * settings it copies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Specifics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.PropertyDefinitions;
using Jalnora.Architecture.Common.Helpers;
using LanviRa.Utils;
using Jalnora.Common.Database;
using Jalnora.Genexus.Common;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty,INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Stored through the NoResultsFoundTextProperty definition object; the suggest writer
        /// below copies it into the user-control text.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText { get { return NoResultsFoundTextProperty.Value.GetValue(this); } set { NoResultsFoundTextProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// Goes through the node's generic GetPropertyValue/SetPropertyValue keyed by the
        /// definition's PROPERTYNAME, not through a definition's Value accessor as the string
        /// properties do.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch { get { return GetPropertyValue<bool>(IncludeSearchProperty.PROPERTYNAME); } set { SetPropertyValue(IncludeSearchProperty.PROPERTYNAME, value); } }

        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage { get { return SearchFieldInviteMessageProperty.Value.GetValue(this); } set { SearchFieldInviteMessageProperty.Value.SetValue(this, value); } }


        // Suggest
        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem { get { return EnableAddItemProperty.Value.GetValue(this); } set { EnableAddItemProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// Written into the suggest control's properties next to EnableAddItem.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption { get { return AddItemCaptionProperty.Value.GetValue(this); } set { AddItemCaptionProperty.Value.SetValue(this, value); } }

        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent { get { return NewItemComponentProperty.Value.GetValue(this); } set { NewItemComponentProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// The member name differs from its definition: the value is stored under
        /// NewItemComponentParametersProperty.PROPERTYNAME.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public ObjectParametersType NewItemParameters { get { return GetPropertyValue<ObjectParametersType>(NewItemComponentParametersProperty.PROPERTYNAME); } set { SetPropertyValue(NewItemComponentParametersProperty.PROPERTYNAME, value); } }
        
        /// <summary>
        /// Kept through the generic key-based accessors like IncludeSearch.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle { get { return GetPropertyValue<ToggleStyle>(ToggleStyleProperty.PROPERTYNAME); } set { SetPropertyValue(ToggleStyleProperty.PROPERTYNAME, value); } }

        
        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn { get { return SwitchOnProperty.Value.GetValue(this); } set { SwitchOnProperty.Value.SetValue(this, value); } }
        
        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff { get { return SwitchOffProperty.Value.GetValue(this); } set { SwitchOffProperty.Value.SetValue(this, value); } }

        // MaskedInput
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask { get { return MaskProperty.Value.GetValue(this); } set { MaskProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// Copied as a boolean into the masked-input properties by SetMaskedInputControlInfo.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask { get { return IsNumericMaskProperty.Value.GetValue(this); } set { IsNumericMaskProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// The masked-input writer emits this enum through ToString, so renaming a CasingValue
        /// member changes the generated text.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing { get { return CasingProperty.Value.GetValue(this); } set { CasingProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// Emitted through ToString in the masked-input writer, so member names of OutputValue
        /// become output values.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue { get { return OutputValueProperty.Value.GetValue(this); } set { OutputValueProperty.Value.SetValue(this, value); } }

        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput { get { return DecimalSeparatorInputProperty.Value.GetValue(this); } set { DecimalSeparatorInputProperty.Value.SetValue(this, value); } }

        /// <summary>
        /// Has no NodePropertyDefinition attribute, unlike the properties above, but is still read
        /// and written through its definition's Value object.
        /// </summary>
        public KBObjectReference ImageRegionsDefinitionDataprovider { get { return ImageRegionsDefinitionDataproviderProperty.Value.GetValue(this); } set { ImageRegionsDefinitionDataproviderProperty.Value.SetValue(this, value); } }

        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters { get { return ImageRegionsDefinitionDataproviderParametersProperty.Value.GetValue(this); } set { ImageRegionsDefinitionDataproviderParametersProperty.Value.SetValue(this, value); } }

        #region Control Info

        /// <summary>
        /// Fills the caller's dictionary for the current ControlType by calling one writer per
        /// case. Writers use Dictionary.Add, so the dictionary must not already hold "ControlType"
        /// or "WebUserControlProperties", or the call throws ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]         
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {            
            switch (ControlType)
            {
                case LanviRaControlType_Enum.EDIT:
                    SetEditControlInfo(ref properties);
                    break;                
                
                case LanviRaControlType_Enum.CHECKBOX:
                    SetCheckBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.COMBOBOX:
                    SetComboBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.DYNAMIC:
                    SetDynamicComboBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.DYNAMIC_LIST:
                    SetDynamicListBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.LISTBOX:
                    SetListBoxControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.RADIOBUTTON:
                    SetRadioButtonControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.SWITCH:
                    SetSwitchControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.STEPPER:
                    SetStepperControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.DYNAMIC_COMBO:
                    SetLanviRaDynamicComboControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.TOGGLE:
                    SetLanviRaToggleControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.SUGGEST:
                    SetLanviRaSuggestControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.MASKED_INPUT:
                    SetMaskedInputControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.NUMERIC_INPUT:
                    SetNumericInputControlInfo(ref properties);
                    break;

                case LanviRaControlType_Enum.IMAGE_REGION_SELECTOR:
                    SetImageRegionSelectorControlInfo(ref properties);
                    break;

                // Control types with no case here leave the dictionary unchanged.
                default: break;
            }
        }

        /// <summary>
        /// Adds only the control type name; no WebUserControlProperties entry is produced for this
        /// control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "SELDAZOImageRegionSelector");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder builder = new StringBuilder();

            // The type name is added before the properties are built, so a duplicate key fails
            // before any property getter runs.
            properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
            builder.Add("<Properties>");
            builder.Add("Class", GetAttributeClass());
            builder.Add("Mask",Mask);
            builder.Add("IsNumericMask", IsNumericMask);
            // Enum names are written as text, so the output depends on the member names.
            builder.Add("OutputValue", OutputValue.ToString());
            builder.Add("Casing",Casing.ToString());
            builder.Add("</Properties>");

            properties.Add("WebUserControlProperties", builder.ToString());
        }

        /// <summary>
        /// Always writes Class and DecimalSeparatorInput. The digit, sign and formatting entries
        /// depend on the edited item's type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");

            StringBuilder builder = new StringBuilder();
            builder.Add("<Properties>");
            builder.Add("Class", GetAttributeClass());
            builder.Add("DecimalSeparatorInput", DecimalSeparatorInput.ToString());

            // The typed object behind this control supplies the type, length, sign and decimal
            // count used below.
            ITypedObject type = GetTypedObject();

            // Non-numeric types get no Signed, Decimals, Integers or formatting entries, only the
            // two written above.
            if (type.Type == eDBType.NUMERIC)
            {
                // Integer digits are the total length minus one for the sign and minus the
                // decimals. For example, length 10, signed, with 2 decimals gives 10 - 1 - 2 = 7.
                int integers = type.Length;
                if (type.Signed)
                    integers--;
                builder.Add("Signed", type.Signed);
                builder.Add("Decimals", type.Decimals);
                // Decimals is subtracted only after it has been written, so the Decimals entry
                // still shows the declared decimal count.
                integers -= type.Decimals;
                builder.Add("Integers", integers);

                // Formatting settings are read only when the typed object is a KBObject. Otherwise
                // the Integers entry is the last before the closing marker.
                if (type is KBObject)
                {
                    KBObject baseObject = type as KBObject;
                    bool changed = false;
                    // Follows base-domain links until none remains: an Attribute moves to its base
                    // Domain, then each Domain moves to its own base Domain. For example, an
                    // attribute based on domain A, which is based on domain B, ends at B. An
                    // object with no base domain is used as it is.
                    do
                    {
                        // Reset each pass, so the loop stops on the first object that has no
                        // further base domain.
                        changed = false;
                        if (baseObject is Attribute && (baseObject as Attribute).GetBaseObject<Domain>() != null)
                        {
                            baseObject = (baseObject as Attribute).GetBaseObject<Domain>();
                            changed = true;
                        }
                        else if (baseObject is Domain && (baseObject as Domain).GetBaseObject<Domain>() != null)
                        {
                            baseObject = (baseObject as Domain).GetBaseObject<Domain>();
                            changed = true;
                        }
                    } while (changed);

                    // Read from the last object reached, so an outermost base domain's settings
                    // take precedence over the attribute's own.
                    builder.Add("ThousandsSeparator", baseObject.GetPropertyValue<bool>("idTHOUSANDSEP"));
                    builder.Add("Prefix", baseObject.GetPropertyValue<string>("idNUMPREFIX"));
                    // Only the exact value "idNUMNUMBERS_ZERO" maps to "Zero". Any other value,
                    // including null, becomes "Blank".
                    builder.Add("LeftFill", baseObject.GetPropertyValue<string>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO" ? "Zero" : "Blank");
                }
            }

            builder.Add("</Properties>");

            properties.Add("WebUserControlProperties", builder.ToString());
        }      
        
        /// <summary>
        /// Unlike the masked and numeric writers, this one writes no Class entry. It emits only the
        /// add-item flag, the no-results text and the add-item caption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");

            StringBuilder builder = new StringBuilder();
            // Entries appear in this order inside the properties block: EnableAddItem,
            // NoResultsFoundText, AddItemCaption.
            builder.Add("<Properties>");
            builder.Add("EnableAddItem", EnableAddItem);
            builder.Add("NoResultsFoundText", NoResultsFoundText);
            builder.Add("AddItemCaption", AddItemCaption);
            builder.Add("</Properties>");
            properties.Add("WebUserControlProperties", builder.ToString());
        }
        #endregion
    }
}
