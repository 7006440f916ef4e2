/*
 * Splits a size string such as "12px" into a number and a unit, and recombines them in Value.
 * Parsing is deferred until a part is first read, and it starts from OldValue. An empty source is
 * tracked separately, so Value stays null until a number or unit is set.
 */
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public abstract class SizeCfgProperty : CfgProperty
    {
        public override string Value
        {
            get
            {
                InitValue();
                // "12px" gives 12 and "px", so this returns "12px"; an empty source returns null.
                return m_nullValue ? null : string.Format("{0}{1}", DecimalValue, Unit);
            }
            set
            {
                // Reparses the whole string, replacing number, unit and null flag together.
                InitValue(value);
            }
        }

        bool m_valuesLoaded = false;
        decimal m_numericValue;
        string m_unitValue;

        public decimal DecimalValue
        {
            get
            {
                InitValue();
                return m_numericValue;
            }
            set
            {
                // Loading first means an unread unit comes from OldValue before the number is
                // overwritten.
                InitValue();
                m_numericValue = value;
                m_nullValue = false;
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
                InitValue();
                m_unitValue = value;
                m_nullValue = false;
            }
        }

        private void InitValue()
        {
            if (m_valuesLoaded)
                return;
            InitValue(OldValue);
        }
        private void InitValue(string value)
        {
            bool nullValue = string.IsNullOrEmpty(value);
            string number;
            Match m;
            if (nullValue)
            {
                // Parsed as "0px", so the parts become 0 and "px" while the null flag stays set.
                value = "0px";
            }
            // Only leading digits go to group 1; the rest, trailing spaces trimmed, is the unit.
            // "auto" gives an empty number and unit "auto".
            m = Regex.Match(value, @"^\s*(\d*)(.*?)\s*$");
            if (!m.Success)
            {
                number = string.Empty;
                m_unitValue = string.Empty;
            }
            else
            {
                number = m.Groups[1].Value;
                m_unitValue = m.Groups[2].Value;
            }
            // An empty number fails to parse and leaves 0, so "auto" becomes 0 with unit "auto".
            decimal.TryParse(number, out m_numericValue);
            m_nullValue = nullValue;
            m_valuesLoaded = true;
        }

        /// <summary>
        /// Starts true so the value reads as null until it is loaded or set.
        /// </summary>
        bool m_nullValue = true;
    }
}
