/*
 * Describes how one control of a web panel is rendered, keeping its settings as node properties
 * and turning them into entries of a caller's dictionary. Each property goes through the base
 * node's storage: most use a PROPERTY descriptor with GetValue/SetValue, and a few use a string
 * key with GetPropertyValue/SetPropertyValue. GetControlInfoProperties switches on ControlType and
 * hands the same dictionary to one Set...ControlInfo method. Each of those methods adds a
 * "ControlType" name, and the user-control variants also add a "WebUserControlProperties" XML
 * fragment. The numeric-input variant also reads digit counts and formatting flags from the
 * attribute, domain or base type behind the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// ImageProperties names ControlType, the same property that GetControlInfoProperties later
	/// switches on to choose the output.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
		#region NodeProperties

        /// <summary>
        /// Properties declared with NodePropertyDefinition read and write through the static
        /// PROPERTY descriptor of their definition class, so default and stored value come from
        /// that descriptor.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get { return GetValue(this, NoResultsFoundTextProperty.PROPERTY); }
			set { SetValue(this, NoResultsFoundTextProperty.PROPERTY, value); }
		}

		/// <summary>
		/// This value is stored under the literal key "IncludeSearch", so the string must stay
		/// identical in the getter and setter for reads to find what was written.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public Boolean IncludeSearch
		{
			get { return GetPropertyValue<Boolean>("IncludeSearch"); }
			set { SetPropertyValue("IncludeSearch", value); }
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return GetValue(this, SearchFieldInviteMessageProperty.PROPERTY); }
			set { SetValue(this, SearchFieldInviteMessageProperty.PROPERTY, value); }
		}

		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public Boolean EnableAddItem
		{
			get { return GetValue(this, EnableAddItemProperty.PROPERTY); }
			set { SetValue(this, EnableAddItemProperty.PROPERTY, value); }
		}

		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get { return GetValue(this, AddItemCaptionProperty.PROPERTY); }
			set { SetValue(this, AddItemCaptionProperty.PROPERTY, value); }
		}

        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
			get { return GetValue(this, NewItemComponentProperty.PROPERTY); }
			set { SetValue(this, NewItemComponentProperty.PROPERTY, value); }
		}

        /// <summary>
        /// The storage key is the literal "NewItemParameters", which differs from the definition
        /// class name; existing stored values are found only under this exact key.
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
            get { return GetValue(this, SwitchOnProperty.PROPERTY); }
            set { SetValue(this, SwitchOnProperty.PROPERTY, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get { return GetValue(this, SwitchOffProperty.PROPERTY); }
            set { SetValue(this, SwitchOffProperty.PROPERTY, value); }
        }

        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask
        {
            get { return GetValue(this, MaskProperty.PROPERTY); }
            set { SetValue(this, MaskProperty.PROPERTY, value); }
        }

        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public Boolean IsNumericMask
        {
            get { return GetValue(this, IsNumericMaskProperty.PROPERTY); }
            set { SetValue(this, IsNumericMaskProperty.PROPERTY, value); }
        }

        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            get { return GetValue(this, CasingProperty.PROPERTY); }
            set { SetValue(this, CasingProperty.PROPERTY, value); }
        }

	    [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
	    public OutputValue OutputValue
	    {
	        get { return GetValue(this, OutputValueProperty.PROPERTY); }
	        set { SetValue(this, OutputValueProperty.PROPERTY, value); }
	    }

	    [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
	    public DecimalSeparatorInput DecimalSeparatorInput
	    {
	        get { return GetValue(this, DecimalSeparatorInputProperty.PROPERTY); }
	        set { SetValue(this, DecimalSeparatorInputProperty.PROPERTY, value); }
	    }

        /// <summary>
        /// Unlike the properties above, this one and the next carry no NodePropertyDefinition
        /// attribute but still use PROPERTY descriptors for storage.
        /// </summary>
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get { return GetValue(this, ImageRegionsDefinitionDataproviderProperty.PROPERTY); }
            set { SetValue(this, ImageRegionsDefinitionDataproviderProperty.PROPERTY, value); }
        }

        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return GetValue(this, ImageRegionsDefinitionDataproviderParametersProperty.PROPERTY); }
            set { SetValue(this, ImageRegionsDefinitionDataproviderParametersProperty.PROPERTY, value); }
        }
		#endregion

		/// <summary>
		/// Entries are added with Dictionary.Add, which throws ArgumentException on a duplicate
		/// key, so the dictionary passed in must not already hold "ControlType" or
		/// "WebUserControlProperties". Control types not matched by any case leave the dictionary
		/// unchanged.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{
			switch (this.ControlType){				
				case Common.LanviRaControlType_Enum.EditControl:					
					SetEditControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.CheckBoxControl:
					SetCheckBoxControlInfo(ref properties);					
					break;
				case Common.LanviRaControlType_Enum.ComboBoxControl:
					SetComboBoxControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.DynamicComboBoxControl:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.DynamicListBoxControl:
					SetDynamicListBoxControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.ListBoxControl:
					SetListBoxControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.RadioButtonControl:
					SetRadioButtonControlInfo(ref properties);
					break;
                case Common.LanviRaControlType_Enum.Switch:
					SetSwitchControlInfo(ref properties);
                    break;
                case Common.LanviRaControlType_Enum.Stepper:
					SetStepperControlInfo(ref properties);
                    break;
                case Common.LanviRaControlType_Enum.LanviRaDynamicCombo:
                    SetLanviRaDynamicComboControlInfo(ref properties);
                    break;
                case Common.LanviRaControlType_Enum.LanviRaToggle:
                    SetLanviRaToggleControlInfo(ref properties);
                    break;
				case Common.LanviRaControlType_Enum.LanviRaSuggest:
					SetLanviRaSuggestControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.MaskedInput:
					SetMaskedInputControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.NumericInput:
					SetNumericInputControlInfo(ref properties);
					break;
				case Common.LanviRaControlType_Enum.ImageRegionSelector:
					SetImageRegionSelectorControlInfo(ref properties);
					break;

			}
		}

		/// <summary>
		/// Only the control type name is written here, with no "WebUserControlProperties" entry.
		/// </summary>
		private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "SELDAZOImageRegionSelector");
		}

        private void SetMaskedInputControlInfo(ref Dictionary<string, object> properties)
        {
			properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");

            // The fragment is built as a flat <Properties> element whose children come from
            // WebUserControlXmlProperty, written in the order of the calls below.
            StringBuilder propertiesSb = new StringBuilder();

            propertiesSb.Append("<Properties>");
            propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Class", this.GetAttributeClass()));
            propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Mask", this.Mask));
            propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("IsNumericMask", this.IsNumericMask));                       
			// Enum values such as OutputValue and Casing are written through ToString, so the XML
			// carries the enum member name rather than its number.
			propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("OutputValue", this.OutputValue.ToString()));
            propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Casing", this.Casing.ToString()));
            propertiesSb.Append("</Properties>");

			properties.Add("WebUserControlProperties", propertiesSb.ToString());
		}

        private void SetNumericInputControlInfo(ref Dictionary<string, object> properties)
        {
            // BASE 
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");

            // The fragment always holds Class and DecimalSeparatorInput. Signed, Decimals,
            // Integers and the formatting entries are added only for numeric types.
            StringBuilder propertiesSb = new StringBuilder();

            // USER CONTROL PROPERTIES          
            propertiesSb.Append("<Properties>");
            propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Class", this.GetAttributeClass()));
            propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("DecimalSeparatorInput", this.DecimalSeparatorInput.ToString()));            

            // The typed object supplies the data type, length, sign and decimal count used to size
            // the numeric input.
            ITypedObject typed = this.GetTypedObject();

            if (typed.DBType == eDBType.NUMERIC)
            {
                // The integer digit count is Length minus one slot when signed, minus the
                // decimals. For example, Length 10, signed, with 2 decimals gives 10 - 1 - 2 = 7
                // integers; unsigned with 0 decimals keeps all 10.
                int integersLength = typed.Length;

                if (typed.Signed)
                    integersLength--;

                propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Signed", typed.Signed));
                propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Decimals", typed.DecimalCount()));
                integersLength -= typed.DecimalCount();
                propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Integers", integersLength));

                // Typed objects that are not KBObject get no ThousandsSeparator, Prefix or
                // LeftFill entries, and the fragment closes after Integers.
                if (typed is KBObject)
                {
                    KBObject kbObject = typed as KBObject;

                    // Follow attributes and domains down to the definition that holds the numeric properties
                    bool resolved;
                    // Each pass moves one step: from an attribute to its domain, or from a domain
                    // to its base type. The loop stops when neither step applies. For example, an
                    // attribute with domain D whose BaseType is B ends on B when B has no
                    // BaseType. An attribute without a domain stays on the attribute itself.
                    do
                    {
                        resolved = false;
                        if (kbObject is Attribute && (kbObject as Attribute).Domain != null)
                        {
                            kbObject = (kbObject as Attribute).Domain;
                            resolved = true;
                        }
                        else if (kbObject is Domain && (kbObject as Domain).BaseType != null)
                        {
                            kbObject = (kbObject as Domain).BaseType;
                            resolved = true;
                        }
                    }
                    while (resolved);

                    // The resolved object is cast directly to PropertiesObject, so an object that
                    // is not one throws InvalidCastException here.
                    bool separatorsTreatment = ((PropertiesObject)kbObject).GetPropertyValue<bool>("idTHOUSANDSEP");
                    propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("ThousandsSeparator", separatorsTreatment));

                    string prefix = ((PropertiesObject)kbObject).GetPropertyValue<string>("idNUMPREFIX");
                    propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("Prefix", prefix));

                    string numbers = ((PropertiesObject)kbObject).GetPropertyValue<string>("idNUMNUMBERS");
                    // LeftFill is "Zero" only when the stored value equals "idNUMNUMBERS_ZERO";
                    // any other value, including null, yields "Blank".
                    propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("LeftFill", numbers == "idNUMNUMBERS_ZERO" ? "Zero" : "Blank"));
                }
            }

            // The closing tag is appended on every path, numeric or not, so the fragment is always
            // a complete element.
            propertiesSb.Append("</Properties>");
            properties.Add("WebUserControlProperties", propertiesSb.ToString());
        }

        private void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
        {
			// The suggest fragment carries EnableAddItem, NoResultsFoundText and AddItemCaption in
			// that order, and no Class entry.
			properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");

			StringBuilder propertiesSb = new StringBuilder();

			propertiesSb.Append("<Properties>");
			propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("EnableAddItem", this.EnableAddItem));
			propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("NoResultsFoundText", this.NoResultsFoundText));
			propertiesSb.Append(BaseDesignerNode.WebUserControlXmlProperty("AddItemCaption", this.AddItemCaption));
			propertiesSb.Append("</Properties>");

			properties.Add("WebUserControlProperties", propertiesSb.ToString());
		}
    }

}
