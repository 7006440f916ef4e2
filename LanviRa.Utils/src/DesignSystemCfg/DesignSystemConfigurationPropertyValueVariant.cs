/*
 * Holds one value of a configuration property for a specific combination of design-system options,
 * given as name/value pairs. CfgProperty.ParseValue splits the value into its text and an
 * Important flag, and CfgProperty.GetValue reassembles them on read. OldValue records the baseline
 * that Changed compares against, and DefaultValue the value that IsDefault compares against.
 * IsMatch decides whether the variant applies to a set of selected options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Genexus.Design.Grammars;
using LanviRa.Utils.Helpers;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class DesignSystemConfigurationPropertyValueVariant
    {
        private string m_value;
        private string m_oldValue;
        protected readonly CfgProperty Parent;

        public readonly (string, string)[] OptionValues;

        public bool CustomValue;

        public bool Important;

        public DesignSystemConfigurationPropertyValueVariant(CfgProperty parent, (string, string)[] optionValues)
        {
            Parent = parent;
            OptionValues = optionValues;
        }

        public virtual string Value
        {
            get
            {
                // Reassembles the stored text with the Important flag. The setter ignores values
                // that IsValidValue rejects, and otherwise lets ParseValue strip and record the
                // importance marker.
                return CfgProperty.GetValue(m_value, Important);
            }
            set
            {
                if (IsValidValue(value))
                {
                    m_value = CfgProperty.ParseValue(value, out Important);
                }
            }
        }

        public virtual bool IsValidValue(string value)
        {
            return true;
        }

        public virtual string DefaultValue { get; set; }

        public virtual string OldValue
        {
            get { return m_oldValue; }
            set
            {
                m_oldValue = value;
                // Routing the baseline through the Value setter applies the same validation and
                // Important parsing to the current value.
                Value = value;
            }
        }

        public bool IsDefault
        {
            get { return Strings.EqualsIgnoreCase(DefaultValue, Value); }
        }

        public bool Changed
        {
            // A plain string comparison between the reassembled Value and the raw OldValue.
            get { return Value != OldValue; }
        }

        private List<DesignSystemOptions.Value> m_designSystemOptionValue;

        public List<DesignSystemOptions.Value> DesignSystemOptionValues
        {
            get
            {
                if (m_designSystemOptionValue == null)
                {
                    // A lone empty-options marker returns the shared empty list and is not cached.
                    // Otherwise the converted pairs are built once and reused.
                    if (OptionValues.Count() == 1 && OptionValues.First().Item1 == DesignSystemOptions.Definitions.EmptyOptions.OptionName)
                        return DesignSystemOptions.EmptyDesignSystemOptions;
                    m_designSystemOptionValue =
                        OptionValues.Select(v => new DesignSystemOptions.Value(v.Item1, v.Item2)).ToList();
                }

                return m_designSystemOptionValue;
            }
        }

        public List<DesignTokensListenerImpl.Option> DesignSystemTokensValues
        {
            get
            {
                // Applies the same empty-options check as above, but otherwise builds a fresh list
                // on every read.
                if (OptionValues.Count() == 1 && OptionValues.First().Item1 == DesignSystemOptions.Definitions.EmptyOptions.OptionName)
                    return DesignSystemOptions.Empty;
                return OptionValues.Select(v => new DesignTokensListenerImpl.Option() { Name = v.Item1, Value = v.Item2 }).ToList();
            }
        }

        public DesignSystemConfigurationPropertyValueVariant Clone()
        {
            // This is a shallow copy: the clone shares Parent, the OptionValues array and any
            // option list already built.
            return (DesignSystemConfigurationPropertyValueVariant) MemberwiseClone();
        }

        public override string ToString()
        {
            // For the pairs (a,b) and (c,d) with Value x, this gives a:b|c:d=x.
            return string.Join("|", OptionValues.Select(v => v.Item1 + ":" + v.Item2)) + "=" + Value;
        }

        public bool IsMatch(IEnumerable<(string, string)> selectedValues)
        {
            // A variant whose first option is the empty-options marker applies to any selection.
            if (OptionValues.FirstOrDefault().Item1 == DesignSystemOptions.Definitions.EmptyOptions.OptionName)
                return true;

            foreach (var (optionName, optionValue) in selectedValues)
            {
                // Every selected pair must match. A selected option name missing from OptionValues
                // finds a default pair with a null value, which differs from any non-null selected
                // value, so the variant is rejected.
                if (OptionValues.FirstOrDefault(o => o.Item1 == optionName).Item2 != optionValue)
                    return false;
            } 
            return true;
        }
    }
}
