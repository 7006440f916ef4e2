/*
 * Handles size-valued style properties written as a number plus a CSS unit. ValidValue splits text
 * such as "12.5px" into a decimal and a unit, and accepts it only when the unit is one of
 * AvailableUnits. SizeWithSpecialValues also accepts the keyword "auto" and keeps it separately so
 * it is not parsed as a number. The property's option values are SizeDesignSystemOptionValue
 * objects, created by SizeDesignSystemOption. That is what lets Unit cast OptionValueNone to that
 * type. A value object parses its old text lazily into number and unit on first read, and rebuilds
 * the text from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class SizeCfgProperty : CfgProperty
    {
        /// <summary>
        /// A fixed "." separator is used both to build the regex below and to format
        /// DecimalValueString, so parsing and writing agree whatever the machine culture.
        /// </summary>
        internal static System.Globalization.NumberFormatInfo NumberFormat = new System.Globalization.NumberFormatInfo()
        { NumberDecimalSeparator = "." };
        public override string TokenSet
        {
            get
            {
                return "spacing";
            }
        }
        public static IEnumerable<string> AvailableUnits = new[] { "em", "px", "vh", "vw", "%" };

        protected SizeCfgProperty() : base() { }

        protected override DesignSystemOption GetDesignSystemOption()
        {
            return new SizeDesignSystemOption(this);
        }

        public string Unit
        {
            get
            {
                // The cast works because GetDesignSystemOption supplies a SizeDesignSystemOption,
                // whose values are SizeDesignSystemOptionValue instances.
                return ((SizeDesignSystemOptionValue)OptionValueNone).Unit;
            }
            set
            {
                ((SizeDesignSystemOptionValue)OptionValueNone).Unit = value;
            }
        }

        public virtual bool ValidValue(string value)
        {
            decimal _; string __;
            return ValidValue(value, out _, out __);
        }

        /// <summary>
        /// Null or empty text counts as valid, with number 0 and an empty unit. Otherwise the
        /// number and unit are captured and checked. For example, "0.5em" gives 0.5 and "em" and
        /// returns true. "4rem" still sets number 4 and unit "rem", but returns false because "rem"
        /// is not an accepted unit.
        /// </summary>
        public static bool ValidValue(string value, out decimal number, out string unit)
        {
            number = 0;
            unit = string.Empty;
            if (string.IsNullOrEmpty(value))
                return true;


            // numbers with an optional decimal part, followed by an optional unit
            var expr = @"^\s*(\d+(?:\" + NumberFormat.NumberDecimalSeparator + @"\d+)?)(\w*?)\s*$";

            // Group 1 is the digits with an optional "." fraction. Group 2 is the lazily matched
            // word characters that follow, trimmed of trailing spaces.
            var match = System.Text.RegularExpressions.Regex.Match(value ?? string.Empty, expr);
            if (match.Success)
            {
                string valueStr = match.Groups[1].Value;
                unit = match.Groups[2].Value;
                return decimal.TryParse(valueStr, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out number) && SizeCfgProperty.IsValidUnit(unit);
            }
            else
                return false;
        }

        public static bool IsValidUnit(string value)
        {
            return SizeCfgProperty.AvailableUnits.Contains(value);
        }
    }

    /// <summary>
    /// Adds keyword values that bypass numeric parsing. The only keyword is "auto".
    /// </summary>
    public abstract class SizeWithSpecialValues : SizeCfgProperty
    {
        readonly string[] SpecialValues = new string[] { "auto" };
        string m_specialValue;

        public override string Value
        {
            get
            {
                return this.m_specialValue ?? base.Value;
            }
            // The keyword is remembered in its original casing, so setting "AUTO" makes the getter
            // return "AUTO". Any other value clears it. The base value is assigned in both cases.
            set
            {
                if (this.IsSpecialValue(value))
                {
                    m_specialValue = value;
                }
                else
                {
                    m_specialValue = null;
                }
                base.Value = value;
            }
        }

        private bool IsSpecialValue(string value)
        {
            // Keywords are matched ignoring case under the current culture.
            return this.SpecialValues.FirstOrDefault(x => x.Equals(value, StringComparison.CurrentCultureIgnoreCase)) != null;
        }

        /// <summary>
        /// Accepts anything the numeric check accepts, plus the keywords.
        /// </summary>
        public override bool ValidValue(string value)
        {
            return base.ValidValue(value) || IsSpecialValue(value);
        }
    }
	public class SizeDesignSystemOption : DesignSystemOption
    {
        public SizeDesignSystemOption(SizeCfgProperty parent) : base(parent) {}

        public override DesignSystemConfigurationPropertyValueVariant DesignSystemOptionValue(CfgProperty parent, (string, string)[] optionValues)
        {
            return new SizeDesignSystemOptionValue((SizeCfgProperty)parent, optionValues);
        }
    }

    /// <summary>
    /// Stores a size as a decimal and a unit parsed from text, and turns them back into text on
    /// demand. m_nullValue marks the "no value" state. Setting Unit or DecimalValue clears that
    /// mark.
    /// </summary>
    public class SizeDesignSystemOptionValue : DesignSystemConfigurationPropertyValueVariant
    {
        private bool m_valuesLoaded = false;
        private decimal m_numericValue = 0;
        private string m_unitValue = null;
        private bool m_nullValue = true;

        public SizeDesignSystemOptionValue(SizeCfgProperty parent, (string,string)[] options) : base(parent, options) { }

        public string DecimalValueString { get { return this.DecimalValue.ToString(SizeCfgProperty.NumberFormat); } }

        public override string Value
        {
            get
            {
                // Joins the number and the unit, for example 1.5 and "em" become "1.5em". Returns
                // null while the value is marked null.
                if (!this.m_nullValue)
                    return $"{DecimalValueString}{Unit}";
                else
                    return null;
            }
            set
            {
                // Parses the new text at once and marks the value as loaded, so a later read does
                // not fall back to OldValue.
                this.ParseValue(value);
            }
        }

        public string Unit
        {
            get
            {
                InitValue();
                return m_unitValue;
            }
            set
            {
                m_unitValue = value;
                this.m_nullValue = false;
            }
        }

        /// <summary>
        /// Parses OldValue once, on the first read of Unit or DecimalValue, if nothing has been
        /// loaded yet.
        /// </summary>
        private void InitValue()
        {
            if (!m_valuesLoaded)
            {
                ParseValue(this.OldValue);
            }
        }

        private void ParseValue(string value)
        {
            // CfgProperty.ParseValue removes any importance marker and records it in Important.
            // ValidValue then fills the number and unit fields. Text that fails validation is not
            // rejected here; the fields simply keep whatever ValidValue wrote.
            var parsedValue = CfgProperty.ParseValue(value, out Important);
            SizeCfgProperty.ValidValue(parsedValue, out m_numericValue, out m_unitValue);
            m_nullValue = string.IsNullOrEmpty(parsedValue);
            m_valuesLoaded = true;
        }

        public decimal DecimalValue
        {
            get
            {
                InitValue();
                return m_numericValue;
            }
            set
            {
                m_numericValue = value;
                this.m_nullValue = false;
            }
        }
    }
}
