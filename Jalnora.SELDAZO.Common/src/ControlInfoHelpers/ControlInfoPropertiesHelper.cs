/*
 * Turns the control settings held by an IControlInfoProperties into entries of a caller-supplied
 * name/value dictionary, and offers predicates and lookups that other code uses while generating
 * controls. ControlInfoProperties switches on ControlType and calls one private setter per
 * supported type. Native controls such as Edit, CheckBox or ListBox get an integer ControlType
 * plus one dictionary key per setting. User controls get a display-name string as ControlType and
 * a single WebUserControlProperties string that wraps Helpers.GetPropertyObjectString fragments in
 * a Properties element. The setters share only that dictionary. Because Dictionary.Add throws on a
 * duplicate key, the caller may pre-fill only AddEmptyItem and EmptyItemText, which are the only
 * keys checked before adding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.Common.ControlInfoHelpers
{
    /// <summary>
    /// Stateless extension helpers; every member reads the control settings passed in and either
    /// returns a value or writes into the given dictionary, so calls can run in any order.
    /// </summary>
    public static class ControlInfoPropertiesHelper
    {
        /// <summary>
        /// Dictionary keys under which the dynamic list box and dynamic combo box setters store the
        /// data provider item value and description specifiers; they are public so readers of the
        /// dictionary can use the same names.
        /// </summary>
        public const string ItemValuesDataProviderPropertyName = "DPItemValuesFieldSpecifier";
        public const string ItemDescriptionsDataProviderPropertyName = "DPItemDescriptionFieldSpecifier";

        /// <summary>
        /// True for exactly four types: SuggestLanviRa, DynamicListBoxLanviRa,
        /// DynamicComboBoxLanviRa and ToggleLanviRa. All other values, including the native dynamic
        /// combo and list box, fall to the default branch and return false.
        /// </summary>
        public static bool ControlTypeSupportsDataproviderWithExtendedSDTOutput(LanviRaControlType_Enum controlType)
        {
            switch (controlType)
            {
                case LanviRaControlType_Enum.SuggestLanviRa:
                case LanviRaControlType_Enum.DynamicListBoxLanviRa:
                case LanviRaControlType_Enum.DynamicComboBoxLanviRa:
                case LanviRaControlType_Enum.ToggleLanviRa:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Validation is skipped only when both hold: the control type accepts the extended SDT
        /// output and the data provider SDT is the one named "K2BT_ExtendedControlValues". For
        /// example, ToggleLanviRa with that SDT returns false, while Edit returns true whatever the
        /// SDT is. Because of short-circuit evaluation, the SDT name is read only for the four
        /// supporting types, so the SDT may be null for any other type.
        /// </summary>
        public static bool ItemFieldSpecifierPropertiesShouldBeValidated(LanviRaControlType_Enum controlType, SDT dataproviderSDT)
        {
            return !ControlTypeSupportsDataproviderWithExtendedSDTOutput(controlType) || dataproviderSDT.Name != "K2BT_ExtendedControlValues";
        }

        /// <summary>
        /// A Domain data source always disables add-item, whatever EnableAddItem holds; for any
        /// other source the stored flag is returned as is. The Suggest and LanviRa dynamic combo
        /// and list setters write this value, not the raw flag.
        /// </summary>
        public static bool GetEnableAddItemEffectiveValue(this IControlInfoProperties controlInfo)
        {
            return controlInfo.DataSourceFrom != ControlDataSourceFrom_Enum.Domain && controlInfo.EnableAddItem;
        }

        /// <summary>
        /// Both conditions are required: a Suggest control fed from attributes or a domain gets no
        /// match-count variable.
        /// </summary>
        public static bool ShouldGenerateMatchCountVariable(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ControlType == LanviRaControlType_Enum.SuggestLanviRa && controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider;
        }

        /// <summary>
        /// Needs all four conditions: a Suggest control, a DataProvider source, a data provider
        /// whose output is the extended control SDT, and no parameters flagged by
        /// DataProviderHasParametersForSuggestControlType. The data provider is resolved up front
        /// and passed to both helper checks, so the checks see the same object.
        /// </summary>
        public static bool ShouldGenerateIteratorVariable(this IControlInfoProperties controlInfo)
        {
            // Null when no data provider reference is set or when the reference resolves to an
            // object that is not a DataProvider, because of the as cast.
            DataProvider dataProviderObj = controlInfo?.DataProvider?.GetKBObject(controlInfo.Model) as DataProvider;
            return
                controlInfo.ControlType == LanviRaControlType_Enum.SuggestLanviRa
                && controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider
                && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(dataProviderObj)
                && !LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(dataProviderObj);
        }

        /// <summary>
        /// Resolves the ItemValues reference against the control's Model. It returns null when the
        /// reference is absent, and also when the resolved object is not an Attribute. The item
        /// lookups that follow work the same way, each on its own reference.
        /// </summary>
        public static Attribute GetItemValuesAttribute(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ItemValues?.GetKBObject(controlInfo.Model) as Attribute;
        }

        /// <summary>
        /// Same resolution as GetItemValuesAttribute, applied to the ItemDescriptions reference.
        /// </summary>
        public static Attribute GetItemDescriptionsAttribute(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ItemDescriptions?.GetKBObject(controlInfo.Model) as Attribute;
        }

        /// <summary>
        /// Same resolution, for the ItemDetails reference.
        /// </summary>
        public static Attribute GetItemDetailsAttribute(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ItemDetails?.GetKBObject(controlInfo.Model) as Attribute;
        }

        /// <summary>
        /// Same resolution, for the ItemImages reference.
        /// </summary>
        public static Attribute GetItemImagesAttribute(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ItemImages?.GetKBObject(controlInfo.Model) as Attribute;
        }

        /// <summary>
        /// Same resolution, for the ItemTrailingText reference.
        /// </summary>
        public static Attribute GetItemTrailingTextAttribute(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ItemTrailingText?.GetKBObject(controlInfo.Model) as Attribute;
        }

        /// <summary>
        /// Same resolution, for the ItemCategory reference.
        /// </summary>
        public static Attribute GetItemCategoryAttribute(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ItemCategory?.GetKBObject(controlInfo.Model) as Attribute;
        }

        /// <summary>
        /// Resolves the image-region definition reference within Model. It is null if the reference
        /// is absent or does not resolve to a DataProvider.
        /// </summary>
        public static DataProvider GetImageRegionsDefinitionDataprovider(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ImageRegionsDefinitionDataprovider?.GetKBObject(controlInfo.Model) as DataProvider;
        }

        /// <summary>
        /// Same lookup as above, for the color option picker's data provider reference.
        /// </summary>
        public static DataProvider GetColorOptionPickerDataprovider(this IControlInfoProperties controlInfo)
        {
            return controlInfo.ColorOptionPickerDataprovider?.GetKBObject(controlInfo.Model) as DataProvider;
        }

        /// <summary>
        /// Returns the same object that ShouldGenerateIteratorVariable resolves internally, typed
        /// as DataProvider or null.
        /// </summary>
        public static DataProvider GetDataProvider(this IControlInfoProperties controlInfo)
        {
            return controlInfo.DataProvider?.GetKBObject(controlInfo.Model) as DataProvider;
        }

        /// <summary>
        /// Entry point that fills properties for the current ControlType. themeClass is forwarded
        /// only to the masked input, numeric input and numeric slider setters. A control type
        /// without a case here adds nothing to the dictionary.
        /// </summary>
        public static void ControlInfoProperties(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties, string themeClass)
        {
            // Each case adds its own ControlType entry. A second call on the same dictionary would
            // therefore throw on that duplicate key.
            switch (controlInfo.ControlType)
            {
                case LanviRaControlType_Enum.Edit:
                    SetEditControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.CheckBox:
                    SetCheckBoxControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.ComboBox:
                    SetComboBoxControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.DynamicComboBox:
                    SetDynamicComboBoxControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.DynamicListBox:
                    SetDynamicListBoxControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.ListBox:
                    SetListBoxControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.RadioButton:
                    SetRadioButtonControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.Switch:
                    SetSwitchControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.StepperLanviRa:
                    SetStepperControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.DynamicComboBoxLanviRa:
                    SetLanviRaDynamicComboControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.DynamicListBoxLanviRa:
                    SetLanviRaDynamicListControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.ToggleLanviRa:
                    SetLanviRaToggleControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.SuggestLanviRa:
                    SetLanviRaSuggestControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.MaskedInputLanviRa:
                    SetMaskedInputControlInfo(controlInfo, properties, themeClass);
                    break;
                case LanviRaControlType_Enum.NumericInputLanviRa:
                    SetNumericInputControlInfo(controlInfo, properties, themeClass);
                    break;
                case LanviRaControlType_Enum.ImageRegionSelectorLanviRa:
                    SetImageRegionSelectorControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.NumericSliderLanviRa:
                    SetNumericSliderControlInfo(controlInfo, properties, themeClass);
                    break;
                case LanviRaControlType_Enum.ColorOptionPickerLanviRa:
                    SetColorOptionPickerLanviRaControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.PhoneInputLanviRa:
                    SetPhoneInputLanviRaControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.FCKHtmlEditor:
                    SetFCKHtmlEditorControlInfo(controlInfo, properties);
                    break;
                case LanviRaControlType_Enum.SplitDatepickerLanviRa:
                    SetSplitDatepickerLanviRaControlInfo(controlInfo, properties);
                    break;
            }
        }

        /// <summary>
        /// Builds the split date picker settings. Enum-valued options are written with ToString, so
        /// their member names become the property values.
        /// </summary>
        private static void SetSplitDatepickerLanviRaControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("ShowMonthAs", controlInfo.ShowMonthAs.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("FieldControlType", controlInfo.FieldControlType.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("DayInviteMessage", controlInfo.DayInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("MonthInviteMessage", controlInfo.MonthInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("YearInviteMessage", controlInfo.YearInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("HourInviteMessage", controlInfo.HourInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("MinuteInviteMessage", controlInfo.MinuteInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("FieldOrder", controlInfo.DateFieldOrder.ToString()));
            // ShowTimePart is true only when the bound type is DATETIME; a plain date or any other
            // type yields false, so the time fields are hidden.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("ShowTimePart", (controlInfo.GetTypedObject().Type == Artech.Genexus.Common.eDBType.DATETIME)));
            // The hour format is converted through HourFormatProperty.GetHourFormatString rather
            // than ToString, unlike the other enum values in this method.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("HourFormat", HourFormatProperty.GetHourFormatString(controlInfo.HourFormat)));

            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
            properties.Add("ControlType", "Split Date Picker (UC 1.0)");
        }

        /// <summary>
        /// The editor width and height are passed unconverted, while the toolbar settings are
        /// converted with ToString. Unlike the LanviRa user controls, no Enabled property is
        /// written.
        /// </summary>
        private static void SetFCKHtmlEditorControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Width", controlInfo.FCKEditorWidth));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Height", controlInfo.FCKEditorHeight));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Toolbar", controlInfo.FCKEditorToolbar.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("ToolbarCanCollapse", controlInfo.FCKEditorToolbarCanCollapse.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("ToolbarExpanded", controlInfo.FCKEditorToolbarExpanded.ToString()));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
            properties.Add("ControlType", "FCK Html Editor");
        }

        /// <summary>
        /// Writes the editable state, national mode and placeholder settings for the phone input
        /// user control.
        /// </summary>
        private static void SetPhoneInputLanviRaControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NationalMode", controlInfo.NationalMode));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("PlaceholderNumberType", controlInfo.PlaceholderNumberType.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("AutoPlaceholder", controlInfo.AutoPlaceholder.ToString()));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
            properties.Add("ControlType", "SELDAZOPhoneInput");
        }

        /// <summary>
        /// ControlType is added before the property string is built. That order does not matter to
        /// the dictionary, since both keys are added unconditionally.
        /// </summary>
        private static void SetNumericSliderControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties, string themeClass)
        {
            properties.Add("ControlType", "Numeric Slider LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            // NumberReadonly is written as true only when the number is also visible. For example,
            // readonly true with visible false gives false.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NumberReadonly", controlInfo.NumericSliderNumberReadonly && controlInfo.NumericSliderNumberVisible));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NumberVisible", controlInfo.NumericSliderNumberVisible));
            // Unlike the masked and numeric inputs, NumberClass is always written, even when
            // themeClass is null or empty.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NumberClass", themeClass));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// The only setting passed to this control is Enabled. The data provider read by
        /// GetColorOptionPickerDataprovider is not written into the dictionary here.
        /// </summary>
        private static void SetColorOptionPickerLanviRaControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
            properties.Add("ControlType", "SELDAZOColorOptionPicker");
        }

        /// <summary>
        /// Same shape as the color picker: only Enabled goes into the property string. The region
        /// definitions come through GetImageRegionsDefinitionDataprovider instead.
        /// </summary>
        private static void SetImageRegionSelectorControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
            properties.Add("ControlType", "SELDAZOImageRegionSelector");
        }

        /// <summary>
        /// Writes the mask, its numeric flag, the output-value and casing choices, and the editable
        /// state.
        /// </summary>
        private static void SetMaskedInputControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties, string themeClass)
        {
            properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            // Class is omitted entirely when themeClass is null or empty, rather than being
            // written with an empty value.
            if (!string.IsNullOrEmpty(themeClass))
            {
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Class", themeClass));
            }
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Mask", controlInfo.Mask));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("IsNumericMask", controlInfo.IsNumericMask));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("OutputValue", controlInfo.OutputValue.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Casing", controlInfo.Casing.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
			strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// The property string always carries DecimalSeparatorInput and Enabled, plus Class when
        /// themeClass is non-empty. The sign, digit counts and format settings below are added only
        /// for NUMERIC types.
        /// </summary>
        private static void SetNumericInputControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties, string themeClass)
        {
            properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            // Same rule as the masked input: no Class entry for a null or empty theme class.
            if (!string.IsNullOrEmpty(themeClass))
            {
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Class", themeClass));
            }
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("DecimalSeparatorInput", controlInfo.DecimalSeparatorInput.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            // The typed object supplies type, length, sign and decimals; for an attribute or
            // domain it is also the KB object whose formatting properties are read below.
            Artech.Genexus.Common.ITypedObject attTypedObject = controlInfo.GetTypedObject();

            // For any type other than NUMERIC, the Signed, Decimals, Integers and formatting
            // entries are all left out.
            if (attTypedObject.Type == Artech.Genexus.Common.eDBType.NUMERIC)
            {
                // Length counts every position. One position is subtracted for the sign and the
                // decimals are subtracted after that, so what remains is the integer digit count.
                int attlength = attTypedObject.Length;
                if (attTypedObject.Signed)
                    attlength--;
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Signed", attTypedObject.Signed));
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Decimals", attTypedObject.Decimals));
                // Worked example: Length 10, Signed true, Decimals 2 gives 10 - 1 = 9, then 9 - 2
                // = 7 Integers. The unsigned form of the same field gives 8 Integers.
                attlength -= attTypedObject.Decimals;
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Integers", attlength));

                // Typed objects that are not KB objects get only the sign and digit entries, with
                // no thousands separator, prefix or left fill.
                if (attTypedObject is KBObject)
                {
                    KBObject typedObjectKBObject = attTypedObject as KBObject;
                    bool continueLooping = false;
                    // Follows DomainBasedOn links from the attribute through each base domain and
                    // stops at the first object with no base. The formatting properties are then
                    // read from that last object. An attribute that is not based on a domain is
                    // read directly.
                    do
                    {
                        continueLooping = false;
                        if ((typedObjectKBObject is Attribute) && ((Attribute)typedObjectKBObject).DomainBasedOn != null)
                        {
                            typedObjectKBObject = ((Attribute)typedObjectKBObject).DomainBasedOn;
                            continueLooping = true;
                        }
                        else if ((typedObjectKBObject is Domain) && ((Domain)typedObjectKBObject).DomainBasedOn != null)
                        {
                            typedObjectKBObject = ((Domain)typedObjectKBObject).DomainBasedOn;
                            continueLooping = true;
                        }
                    } while (continueLooping);
                    // The three format entries come from KB property ids: idTHOUSANDSEP as a bool,
                    // and idNUMPREFIX and idNUMNUMBERS as strings.
                    strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("ThousandsSeparator", typedObjectKBObject.GetPropertyValue<bool>("idTHOUSANDSEP")));
                    strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Prefix", typedObjectKBObject.GetPropertyValue<String>("idNUMPREFIX")));
                    // LeftFill is "Zero" only for the exact value idNUMNUMBERS_ZERO; any other
                    // value, including null, yields "Blank".
                    strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("LeftFill", (typedObjectKBObject.GetPropertyValue<String>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO") ? "Zero" : "Blank"));
                }
            }
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// Writes the add-item and no-results texts, the maximum number of suggestions and the
        /// editable state for the Suggest user control.
        /// </summary>
        private static void SetLanviRaSuggestControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            // Uses the effective add-item value, so a Domain-sourced suggest control never offers
            // add-item.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("EnableAddItem", controlInfo.GetEnableAddItemEffectiveValue()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", controlInfo.NoResultsFoundText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("AddItemCaption", controlInfo.AddItemCaption));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("SuggestMaxItems", controlInfo.SuggestMaxItems));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// Writes the empty-item, no-results, toggle style and editable settings for the toggle bar
        /// user control.
        /// </summary>
        private static void SetLanviRaToggleControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", "Toggle Bar LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            // Here the empty-item flag goes inside the property string as IncludeEmptyItem, not as
            // the AddEmptyItem dictionary key used by the native controls.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", controlInfo.EmptyItem));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("EmptyItemText", controlInfo.EmptyItemText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", controlInfo.NoResultsFoundText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("ToggleStyle", controlInfo.ToggleStyle.ToString()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// Writes the fixed values, the empty-item settings and the context-change flag for the
        /// native list box.
        /// </summary>
        private static void SetListBoxControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            // Native controls store ControlType as the enum's integer value, while user controls
            // store a display-name string.
            properties.Add("ControlType", (int)controlInfo.ControlType);
            // ControlValues is added only when Values exists and has at least one Data entry;
            // otherwise the key is absent rather than empty.
            if (controlInfo.Values != null && controlInfo.Values.Data.Any())
            {
                // The TypeConverter registered for the Values object's type produces the string
                // form that is stored.
                TypeConverter converter = TypeDescriptor.GetConverter(controlInfo.Values);
                string values = converter.ConvertToString(controlInfo.Values);
                properties.Add("ControlValues", values);
            }
            // AddEmptyItem and EmptyItemText are the only keys checked before adding, so a value
            // already placed in the dictionary by the caller is kept and the control's own setting
            // is ignored.
            if (!properties.ContainsKey("AddEmptyItem"))
            {
                properties.Add("AddEmptyItem", controlInfo.EmptyItem);
            }
            if (!properties.ContainsKey("EmptyItemText"))
            {
                properties.Add("EmptyItemText", controlInfo.EmptyItemText);
            }
            // NotifyContextChange is added unconditionally, so it must not already be in the
            // dictionary.
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
        }

        /// <summary>
        /// Writes the native dynamic list box settings: data source, data provider and its
        /// parameters and field specifiers, value and description attributes, conditions,
        /// restrictions, filtering, sorting and empty item. Most entries are conditional, so
        /// readers must expect missing keys.
        /// </summary>
        private static void SetDynamicListBoxControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)controlInfo.ControlType);
            properties.Add("InputType", (int)controlInfo.InputType);

            // Only Attributes and DataProvider are written. Any other source, such as Domain,
            // leaves DataSourceFrom out.
            if (controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // The data provider is stored as a new KBObjectReference built from its EntityKey, not
            // as the resolved DataProvider object.
            if (controlInfo.DataProvider != null)
            {
                properties.Add("DataProvider", new KBObjectReference(controlInfo.DataProvider.EntityKey));
            }

            // Stores the Data of the parameter list, not the wrapping object.
            if (controlInfo.Parameters != null)
            {
                properties.Add("DataProviderParameters", controlInfo.Parameters.Data);
            }

            // Uses the public key constants, so the field specifiers can be found later under
            // those names.
            if (controlInfo.DataProviderItemValues != null)
            {
                properties.Add(ItemValuesDataProviderPropertyName, controlInfo.DataProviderItemValues);
            }

            if (controlInfo.DataProviderItemDescriptions != null)
            {
                properties.Add(ItemDescriptionsDataProviderPropertyName, controlInfo.DataProviderItemDescriptions);
            }

            // Only the attribute's Name is stored. The reference is resolved through Model for
            // that purpose.
            if (controlInfo.ItemValues != null)
            {
                properties.Add("ControlItemValues", controlInfo.ItemValues.GetKBObject(controlInfo.Model).Name);
            }
            if (controlInfo.ItemDescriptions != null)
            {
                properties.Add("ControlItemDescription", controlInfo.ItemDescriptions.GetKBObject(controlInfo.Model).Name);
            }

            // A null Conditions value reaches AddSemicolon as null through the null-conditional
            // access. ControlWhere is added only when the result is non-empty.
            string conditions = (((ParseableString)controlInfo.Conditions)?.Data).AddSemicolon();
            if (!string.IsNullOrEmpty(conditions))
            {
                properties.Add("ControlWhere", conditions);
            }

            // Restrictions made only of whitespace count as empty and are skipped, as is a null
            // InstantiatedAttributes.
            if (!string.IsNullOrEmpty(((ParseableString)controlInfo.InstantiatedAttributes)?.Data.Trim()))
            {
                properties.Add("ControlRestrictedBy", controlInfo.InstantiatedAttributes);
            }
            // FilterOperator, MaxItems, ControlSortDescription and CaseSensitive are always
            // written, whatever the data source, with MaxItems taken from SuggestMaxItems.
            properties.Add("FilterOperator", (int)controlInfo.FilterOperator);
            properties.Add("MaxItems", controlInfo.SuggestMaxItems);
            properties.Add("ControlSortDescription", controlInfo.SortDescriptions);
            properties.Add("CaseSensitive", controlInfo.CaseSensitive);
            // Same caller-wins guard as in the list box setter.
            if (!properties.ContainsKey("AddEmptyItem"))
            {
                properties.Add("AddEmptyItem", controlInfo.EmptyItem);
            }
            if (!properties.ContainsKey("EmptyItemText"))
            {
                properties.Add("EmptyItemText", controlInfo.EmptyItemText);
            }
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
        }

        /// <summary>
        /// Follows the same steps and keys as the dynamic list box setter, so changes to one
        /// usually need matching changes in the other.
        /// </summary>
        private static void SetDynamicComboBoxControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)controlInfo.ControlType);
            properties.Add("InputType", (int)controlInfo.InputType);

            if (controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            if (controlInfo.DataProvider != null)
            {
                properties.Add("DataProvider", new KBObjectReference(controlInfo.DataProvider.EntityKey));
            }

            if (controlInfo.Parameters != null)
            {
                properties.Add("DataProviderParameters", controlInfo.Parameters.Data);
            }

            if (controlInfo.DataProviderItemValues != null)
            {
                properties.Add(ItemValuesDataProviderPropertyName, controlInfo.DataProviderItemValues);
            }

            if (controlInfo.DataProviderItemDescriptions != null)
            {
                properties.Add(ItemDescriptionsDataProviderPropertyName, controlInfo.DataProviderItemDescriptions);
            }

            if (controlInfo.ItemValues != null)
            {
                properties.Add("ControlItemValues", controlInfo.ItemValues.GetKBObject(controlInfo.Model).Name);
            }
            if (controlInfo.ItemDescriptions != null)
            {
                properties.Add("ControlItemDescription", controlInfo.ItemDescriptions.GetKBObject(controlInfo.Model).Name);
            }

            // Same conditions handling as the dynamic list box: ControlWhere appears only when
            // AddSemicolon returns a non-empty string.
            string conditions = (((ParseableString)controlInfo.Conditions)?.Data).AddSemicolon();
            if (!string.IsNullOrEmpty(conditions))
            {
                properties.Add("ControlWhere", conditions);
            }

            // ControlRestrictedBy holds the restriction text as stored, untrimmed; the trim is
            // only used to decide whether it is empty.
            if (!string.IsNullOrEmpty(((ParseableString)controlInfo.InstantiatedAttributes)?.Data.Trim()))
            {
                properties.Add("ControlRestrictedBy", controlInfo.InstantiatedAttributes.Data);
            }
            properties.Add("FilterOperator", (int)controlInfo.FilterOperator);
            properties.Add("MaxItems", controlInfo.SuggestMaxItems);
            properties.Add("ControlSortDescription", controlInfo.SortDescriptions);
            properties.Add("CaseSensitive", controlInfo.CaseSensitive);
            if (!properties.ContainsKey("AddEmptyItem"))
            {
                properties.Add("AddEmptyItem", controlInfo.EmptyItem);
            }
            if (!properties.ContainsKey("EmptyItemText"))
            {
                properties.Add("EmptyItemText", controlInfo.EmptyItemText);
            }
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
        }

        /// <summary>
        /// Same as the list box setter except that NotifyContextChange is not written for combo
        /// boxes.
        /// </summary>
        private static void SetComboBoxControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)controlInfo.ControlType);
            if (controlInfo.Values != null && controlInfo.Values.Data.Any())
            {
                TypeConverter converter = TypeDescriptor.GetConverter(controlInfo.Values);
                string values = converter.ConvertToString(controlInfo.Values);
                properties.Add("ControlValues", values);
            }
            if (!properties.ContainsKey("AddEmptyItem"))
            {
                properties.Add("AddEmptyItem", controlInfo.EmptyItem);
            }
            if (!properties.ContainsKey("EmptyItemText"))
            {
                properties.Add("EmptyItemText", controlInfo.EmptyItemText);
            }
        }

        /// <summary>
        /// Switch is a user control, so ControlType is its name string. NotifyContextChange is
        /// still written as a separate dictionary key, unlike the other user controls.
        /// </summary>
        private static void SetSwitchControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", "Switch");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            // The checked and unchecked values are omitted when empty, while the on and off texts
            // below are always written, even if empty.
            if (!string.IsNullOrEmpty(controlInfo.SwitchCheckedValue))
            {
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("CheckedValue", controlInfo.SwitchCheckedValue));
            }
            if (!string.IsNullOrEmpty(controlInfo.SwitchUncheckedValue))
            {
                strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("UncheckedValue", controlInfo.SwitchUncheckedValue));
            }
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("OnText", controlInfo.SwitchOn));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("OffText", controlInfo.SwitchOff));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
        }

        /// <summary>
        /// Step, MinValue and MaxValue are written without conversion, together with the editable
        /// state.
        /// </summary>
        private static void SetStepperControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", "Stepper LanviRa");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Step", controlInfo.NumericControlTypeStep));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("MinValue", controlInfo.NumericControlTypeMinValue));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("MaxValue", controlInfo.NumericControlTypeMaxValue));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// Writes the search, add-item, empty-item, caption, placeholder and editable settings for
        /// the LanviRa dynamic combo user control.
        /// </summary>
        private static void SetLanviRaDynamicComboControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeSearch", controlInfo.IncludeSearch));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("EnableAddItem", controlInfo.GetEnableAddItemEffectiveValue()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", controlInfo.EmptyItem));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("EmptyItemText", controlInfo.EmptyItemText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", controlInfo.NoResultsFoundText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("AddItemCaption", controlInfo.AddItemCaption));
            // The search field's invite message is passed under the name SearchFieldPlaceholder.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("SearchFieldPlaceholder", controlInfo.SearchFieldInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// Builds the same property string as the LanviRa dynamic combo, plus one extra entry.
        /// </summary>
        private static void SetLanviRaDynamicListControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            // Uses the same ControlType string as the dynamic combo. The list form differs only by
            // the DisplayAsList entry.
            properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");
            StringBuilder strWebUserControlProperties = new StringBuilder();
            strWebUserControlProperties.Append("<Properties>");
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeSearch", controlInfo.IncludeSearch));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("EnableAddItem", controlInfo.GetEnableAddItemEffectiveValue()));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", controlInfo.EmptyItem));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("EmptyItemText", controlInfo.EmptyItemText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", controlInfo.NoResultsFoundText));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("AddItemCaption", controlInfo.AddItemCaption));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("SearchFieldPlaceholder", controlInfo.SearchFieldInviteMessage));
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("Enabled", controlInfo.FieldIsEditable));
            // DisplayAsList is always true here and is never written by the combo setter.
            strWebUserControlProperties.Append(Helpers.Helpers.GetPropertyObjectString("DisplayAsList", true));
            strWebUserControlProperties.Append("</Properties>");
            properties.Add("WebUserControlProperties", strWebUserControlProperties.ToString());
        }

        /// <summary>
        /// Writes the title, the checked and unchecked values and the context-change flag for the
        /// native check box, all unconditionally.
        /// </summary>
        private static void SetCheckBoxControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)controlInfo.ControlType);
            properties.Add("ControlTitle", controlInfo.ControlTitle);
            properties.Add("ControlCheckValue", controlInfo.CheckedValue);
            properties.Add("ControlUnCheckValue", controlInfo.UncheckValue);
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
        }

        /// <summary>
        /// Writes the values, direction, context-change flag and empty-item settings for the native
        /// radio button.
        /// </summary>
        private static void SetRadioButtonControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)controlInfo.ControlType);
            if (controlInfo.Values != null && controlInfo.Values.Data.Any())
            {
                TypeConverter converter = TypeDescriptor.GetConverter(controlInfo.Values);
                string values = converter.ConvertToString(controlInfo.Values);
                properties.Add("ControlValues", values);
            }
            // RadioDirection is stored as its integer enum value, like ControlType.
            properties.Add("ControlDirection", (int)controlInfo.RadioDirection);
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
            if (!properties.ContainsKey("AddEmptyItem"))
            {
                properties.Add("AddEmptyItem", controlInfo.EmptyItem);
            }
            if (!properties.ContainsKey("EmptyItemText"))
            {
                properties.Add("EmptyItemText", controlInfo.EmptyItemText);
            }
        }

        /// <summary>
        /// Writes autocomplete, input type, the value and description attributes, conditions,
        /// restrictions and filtering options for the native edit control. It has no empty-item
        /// keys.
        /// </summary>
        private static void SetEditControlInfo(this IControlInfoProperties controlInfo, Dictionary<string, Object> properties)
        {
            properties.Add("ControlType", (int)controlInfo.ControlType);
            // The Suggest setting is written as the EditAutocomplete integer.
            properties.Add("EditAutocomplete", (int)controlInfo.Suggest);
            properties.Add("InputType", (int)controlInfo.InputType);
            if (controlInfo.ItemValues != null)
            {
                properties.Add("ControlItemValues", controlInfo.ItemValues.GetKBObject(controlInfo.Model).Name);
            }
            if (controlInfo.ItemDescriptions != null)
            {
                properties.Add("ControlItemDescription", controlInfo.ItemDescriptions.GetKBObject(controlInfo.Model).Name);
            }

            // Same conditions rule as the dynamic controls: ControlWhere appears only for a
            // non-empty result.
            string conditions = (((ParseableString)controlInfo.Conditions)?.Data).AddSemicolon();
            if (!string.IsNullOrEmpty(conditions))
            {
                properties.Add("ControlWhere", conditions);
            }
            // Unlike the dynamic controls, the trimmed restriction text is what gets stored.
            if (!string.IsNullOrEmpty(((ParseableString)controlInfo.InstantiatedAttributes)?.Data.Trim()))
            {
                properties.Add("ControlRestrictedBy", controlInfo.InstantiatedAttributes.Data.Trim());
            }
            properties.Add("FilterOperator", (int)controlInfo.FilterOperator);
            properties.Add("MaxItems", controlInfo.SuggestMaxItems);
            properties.Add("ControlSortDescription", controlInfo.SortDescriptions);
            properties.Add("CaseSensitive", controlInfo.CaseSensitive);
            properties.Add("NotifyContextChange", controlInfo.NotifyContextChange);
        }
    }
}
