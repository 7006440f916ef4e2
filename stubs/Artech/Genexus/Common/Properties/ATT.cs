// Stand-in for the host IDE SDK: property names and values of attributes and controls.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class ATT
    {
        public const string ControlType_DisplayName = "ControlType";
        public const string InputType_DisplayName = "InputType";
        public const string ItemDescriptions_DisplayName = "ItemDescriptions";

        public enum ControlType_Enum
        {
            EDIT = 0,
            CHECKBOX = 1,
            COMBO = 2,
            RADIO = 3,
            GXDDLISTVALUES = 4,
            IMAGE = 5,
            iifCAPTION = 6,
            DYNAMIC_COMBO = 7,
            LISTBOX = 8,
            Edit = 9,
        }

        /// <summary>The stored text of each ControlType_Enum value, in the same order.</summary>
        public static class ControlType_Values
        {
            public const string EDIT = "EDIT";
            public const string CHECKBOX = "CHECKBOX";
            public const string COMBO = "COMBO";
            public const string RADIO = "RADIO";
            public const string GXDDLISTVALUES = "GXDDLISTVALUES";
            public const string IMAGE = "IMAGE";
            public const string iifCAPTION = "iifCAPTION";
            public const string DYNAMIC_COMBO = "DYNAMIC_COMBO";
            public const string LISTBOX = "LISTBOX";
        }

        public enum InputType_Enum
        {
            Values = 0,
            Descriptions = 1,
            LookupCombo = 2,
            Read = 3,
            HIDDEN = 4,
            Counter = 5,
            // Used by 012's code (GarmeLin.ValriRex).
            SingleLineEdit = 6
        }

        public enum DataSourceFrom_Enum
        {
            Attributes = 0,
            Values = 1,
            DataProvider = 2,
        }

        public enum FilterOperator_Enum
        {
            Equal = 0,
            Like = 1,
            Greater = 2,
            Less = 3,
            BeginsWith = 4,
            Contains = 5,
            StartWith = 6,
        }

        public enum Format_Enum
        {
            Text = 0,
            HTML = 1,
            RawHTML = 2,
        }

        public enum RadioDirection_Enum
        {
            Horizontal = 0,
            Vertical = 1,
        }

        public enum Display_Enum
        {
            Metafile = 0,
            ImageInsteadOfURL = 1,
        }

        public enum Suggest_Enum
        {
            No = 0,
            Incremental = 1,
            OnRequest = 2,
            None = 3,
            RuntimeAndDesigntime = 4,
            RuntimeOnly = 5,
            To = 6,
            Contains = 7,
        }

        public const string EnumValuesName = "idEnumValues";

        /// <summary>The enumerated values of a domain or attribute (null when it has none).</summary>
        public static EnumValues GetEnumValues(IPropertyBag bag) => bag.GetPropertyValue(EnumValuesName) as EnumValues;

        public static void SetEnumValues(IPropertyBag bag, EnumValues values) => bag.SetPropertyValue(EnumValuesName, values);

        /// <summary>Whether numbers show the thousand separator (property idTHOUSANDSEP of an attribute or domain).</summary>
        public static bool GetThousandSeparator(IPropertyBag bag) => bag.GetPropertyValue<bool>("idTHOUSANDSEP");

        /// <summary>Whether numbers are filled with zeros on the left (property idNUMNUMBERS).</summary>
        public static bool GetLeftFill(IPropertyBag bag) => bag.GetPropertyValue<bool>("idNUMNUMBERS");

        /// <summary>The text shown before numbers (property idNUMPREFIX; null when none).</summary>
        public static string GetPrefix(IPropertyBag bag) => bag.GetPropertyValue<string>("idNUMPREFIX");

        public static void SetThousandSeparator(IPropertyBag bag, bool value) => bag.SetPropertyValue("idTHOUSANDSEP", value);

        public static void SetLeftFill(IPropertyBag bag, bool value) => bag.SetPropertyValue("idNUMNUMBERS", value);

        public static void SetPrefix(IPropertyBag bag, string value) => bag.SetPropertyValue("idNUMPREFIX", value);
    }
}
