/*
 * Builds the generator's description of a control from a designer node, as entries in a
 * string-keyed property dictionary. The node's public properties read and write their values
 * either through a property-definition singleton (Instance.GetValue/SetValue) or through
 * GetPropertyValue/SetPropertyValue with a key name. GetControlInfoProperties branches on
 * ControlType and calls exactly one Set...ControlInfo method. The methods shown here add a
 * "ControlType" display name and, for the masked, numeric and suggest user controls, a
 * "WebUserControlProperties" XML string built from node properties. Numeric input also reads size
 * and formatting from the typed object behind the control, following domain adjustments to the
 * last attribute or domain reached.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using System.Text;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo",
       false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        #region Datasource List Properties
        /// <summary>
        /// Written into the suggest control's XML by SetLanviRaSuggestControlInfo below.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Instance.GetValue(this); }
            set { NoResultsFoundTextProperty.Instance.SetValue(this, value); }
        }

        #endregion

        #region ComboBox properties
        [NodePropertyDefinitionAttribute(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            // This value is stored under the key IncludeSearchProperty.Name through the generic
            // node accessors, rather than through a definition's Instance like most neighbouring
            // properties.
            get { return GetPropertyValue<bool>(IncludeSearchProperty.Name); }
            set { SetPropertyValue(IncludeSearchProperty.Name, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Instance.GetValue(this); }
            set { SearchFieldInviteMessageProperty.Instance.SetValue(this, value); }
        }
        #endregion

        #region Suggest properties
        [NodePropertyDefinitionAttribute(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get { return EnableAddItemProperty.Instance.GetValue(this); }
            set { EnableAddItemProperty.Instance.SetValue(this, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Instance.GetValue(this); }
            set { AddItemCaptionProperty.Instance.SetValue(this, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get { return NewItemComponentProperty.Instance.GetValue(this); }
            set { NewItemComponentProperty.Instance.SetValue(this, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(NewItemComponentParametersProperty))]
        public Genexus.Common.CustomTypes.ObjectParametersType NewItemParameters
        {
            // The literal key "NewItemParameters" is what this getter and setter share, so both
            // must change together if the stored name changes.
            get { return GetPropertyValue<ObjectParametersType>("NewItemParameters"); }
            set { SetPropertyValue("NewItemParameters", value); }
        }
        #endregion

        #region Toggle properties

        [NodePropertyDefinitionAttribute(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get { return GetPropertyValue<ToggleStyle>(ToggleStyleProperty.Name); }
            set { SetPropertyValue(ToggleStyleProperty.Name, value); }
        }


        #endregion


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

        #region ImageRegionSelector
        /// <summary>
        /// This property and the next carry no NodePropertyDefinition attribute, yet their values
        /// still pass through the definition singletons.
        /// </summary>
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this); }
            set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this, value); }
        }
        public Genexus.Common.CustomTypes.ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this); }
            set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this, value); }
        }

        #endregion


        #region IGetControlInfoProperties Members
        /// <summary>
        /// The dictionary is filled in place, and each branch calls Dictionary.Add. Add throws
        /// ArgumentException on a duplicate key, so the dictionary must not already hold
        /// "ControlType" or "WebUserControlProperties", and the method must not run twice on the
        /// same dictionary. Control types that no case lists add nothing.
        /// </summary>
        internal void GetControlInfoProperties(Dictionary<string, object> properties)
        {
            switch (this.ControlType)
            {
                case LanviRaControlType_Enum.seldazoControlTypeEdit: SetEditControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeCheckbox: SetCheckBoxControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeCombo: SetComboBoxControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeDynamicCombo: SetDynamicComboBoxControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeDynamicComboBox: SetDynamicListBoxControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeListBox: SetListBoxControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeRadioButton: SetRadioButtonControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeEmojiButton: SetSwitchControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeStepper: SetStepperControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeControlListUC: SetLanviRaDynamicComboControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeToggleUC: SetLanviRaToggleControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeSuggestUC: SetLanviRaSuggestControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeMaskedInputUC: SetMaskedInputControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeNumericInputUC: SetNumericInputControlInfo(ref properties); break;
                case LanviRaControlType_Enum.seldazoControlTypeImageRegionSelectorUC: SetImageRegionSelectorControlInfo(ref properties); break;
                // Matched on purpose but adds nothing, so the result is the same as for an
                // unlisted control type.
                case LanviRaControlType_Enum.seldazoControlTypeImagemapResizableUC: break;
            }
        }

        /// <summary>
        /// Only the control type name is emitted. No "WebUserControlProperties" entry is added,
        /// unlike the masked, numeric and suggest branches.
        /// </summary>
        private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("ControlType", "SELDAZOImageRegionSelector");
        }

        private void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
            sb = new StringBuilder();
            // The fragment is wrapped in a single Properties element, with one GetProp result
            // appended per setting in the order written.
            sb.Append("<Properties>");
            sb.Append(XMLPropertyStringGenertator.GetProp("Class", GetAttributeClass()));
            sb.Append(XMLPropertyStringGenertator.GetProp("Mask", this.Mask));
            sb.Append(XMLPropertyStringGenertator.GetProp("IsNumericMask", this.IsNumericMask));
            // Enum settings are written with ToString, so the XML carries the enum member name,
            // such as the name of the chosen Casing value.
            sb.Append(XMLPropertyStringGenertator.GetProp("OutputValue", this.OutputValue.ToString()));
            sb.Append(XMLPropertyStringGenertator.GetProp("Casing", this.Casing.ToString()));
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }

        /// <summary>
        /// Besides the class and the decimal separator, what is written depends on the typed
        /// object. Non-numeric types get nothing more. Numeric types get sign, decimals and integer
        /// count. Numeric types that are also KBObjects additionally get thousands separator,
        /// prefix and left fill.
        /// </summary>
        private void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            ITypedObject typedObject = null;
            int integers = 0;
            KBObject obj = null;
            bool adjusted = false;
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");
            sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(XMLPropertyStringGenertator.GetProp("Class", GetAttributeClass()));
            sb.Append(XMLPropertyStringGenertator.GetProp("DecimalSeparatorInput", this.DecimalSeparatorInput.ToString()));

            // GetTypedObject is dereferenced on the next line without a null check, so it must
            // return an object for every control reaching this branch.
            typedObject = GetTypedObject();

            if (typedObject.Type == Genexus.Common.eDBType.NUMERIC)
            {
                // Integers
                integers = typedObject.Length;
                // Length includes the sign position and the decimal digits. Example: Length 10,
                // Signed, Decimals 2 gives 10 - 1 = 9 here, then 9 - 2 = 7 integers below.
                if (typedObject.Signed)
                {
                    integers--;
                }

                sb.Append(XMLPropertyStringGenertator.GetProp("Signed", typedObject.Signed));
                sb.Append(XMLPropertyStringGenertator.GetProp("Decimals", typedObject.Decimals));

                // An unsigned NUMERIC with Length 5 and Decimals 0 yields 5 integers.
                integers = integers - typedObject.Decimals;
                sb.Append(XMLPropertyStringGenertator.GetProp("Integers", integers));

                // Typed objects that are not KBObjects stop after Signed, Decimals and Integers,
                // so no formatting settings are written for them.
                if (typedObject is KBObject)
                {
                    obj = typedObject as KBObject;

                    // Each pass replaces obj with AdjustDomainObject's result while that result is
                    // non-null. The loop ends only when the current attribute or domain yields
                    // null. Each successful step calls AdjustDomainObject twice, once to test and
                    // once to assign.
                    do
                    {
                        adjusted = false;
                        if (obj is Genexus.Common.Objects.Attribute && AdjustDomainObject(obj as Genexus.Common.Objects.Attribute) != null)
                        {
                            obj = AdjustDomainObject(obj as Genexus.Common.Objects.Attribute);
                            adjusted = true;
                        }
                        else if (obj is Domain && AdjustDomainObject(obj as Domain) != null)
                        {
                            obj = AdjustDomainObject(obj as Domain);
                            adjusted = true;
                        }
                    } while (adjusted);

                    // The final object is cast to PropertiesObject for every formatting read, so
                    // it must be one, or the cast throws InvalidCastException.
                    sb.Append(XMLPropertyStringGenertator.GetProp("ThousandsSeparator", ((PropertiesObject)obj).GetPropertyValue<bool>("idTHOUSANDSEP")));
                    sb.Append(XMLPropertyStringGenertator.GetProp("Prefix", ((PropertiesObject)obj).GetPropertyValue<string>("idNUMPREFIX")));
                    // Only the exact value "idNUMNUMBERS_ZERO" maps to "Zero". Any other value,
                    // including null, maps to "Blank".
                    sb.Append(XMLPropertyStringGenertator.GetProp("LeftFill", ((PropertiesObject)obj).GetPropertyValue<string>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO" ? "Zero" : "Blank"));
                }
            }

            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }

        /// <summary>
        /// Unlike the masked and numeric builders, no Class entry is written. NewItemComponent and
        /// NewItemParameters are not written to this XML either.
        /// </summary>
        private void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
        {
            StringBuilder sb = null;
            properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");
            sb = new StringBuilder();
            sb.Append("<Properties>");
            sb.Append(XMLPropertyStringGenertator.GetProp("EnableAddItem", this.EnableAddItem));
            sb.Append(XMLPropertyStringGenertator.GetProp("NoResultsFoundText", this.NoResultsFoundText));
            sb.Append(XMLPropertyStringGenertator.GetProp("AddItemCaption", this.AddItemCaption));


            // The closing tag pairs with the opening Properties element. The result is stored as
            // one string under "WebUserControlProperties".
            sb.Append("</Properties>");
            properties.Add("WebUserControlProperties", sb.ToString());
        }
        #endregion 
    }

}
