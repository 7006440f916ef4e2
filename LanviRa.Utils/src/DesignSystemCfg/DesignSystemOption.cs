/*
 * Models a configuration property's option axes and the value variants that exist for each
 * combination of their option values. Variants are built lazily on the first read of OptionValues
 * through the overridable DesignSystemOptionValue factory, then looked up by matching option
 * pairs, extended on demand, or deep-copied by Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class DesignSystemOption
    {
        protected readonly CfgProperty Parent;
        public readonly DesignSystemOptions.Definition[] Definitions;
        /// <summary>
        /// Stays null until OptionValues is first read; that getter fills it, and later lookups and
        /// additions work on the same list.
        /// </summary>
        protected List<DesignSystemConfigurationPropertyValueVariant> m_OptionValues;

        public DesignSystemOption(CfgProperty parent) : this(parent, DesignSystemOptions.Definitions.EmptyOptions)
        {
        }

        public DesignSystemOption(CfgProperty parent, DesignSystemOptions.Definition definition) : this(parent, new [] { definition })
        {
        }

        public DesignSystemOption(CfgProperty parent, DesignSystemOptions.Definition[] definitions)
        {
            Parent = parent;
            Definitions = definitions;
        }

        /// <summary>
        /// Factory the lazy build calls for every combination, so a subclass can return its own
        /// variant type.
        /// </summary>
        public virtual DesignSystemConfigurationPropertyValueVariant DesignSystemOptionValue(CfgProperty parent, (string, string)[] optionValues)
        {
            return new DesignSystemConfigurationPropertyValueVariant(parent, optionValues);
        }

        public IEnumerable<DesignSystemConfigurationPropertyValueVariant> OptionValues
        {
            get
            {
                if (m_OptionValues == null)
                {
                    m_OptionValues = new List<DesignSystemConfigurationPropertyValueVariant>();
                    // One definition gives one variant per value; two give the cross product, so
                    // definitions with 2 and 3 values give 6 variants, with the first definition's
                    // value varying slowest. Any other count throws on first access.
                    if (Definitions.Length == 1)
                    {
                        var definition = Definitions[0];
                        foreach (var value in Definitions.First().OptionValues)
                        {
                            m_OptionValues.Add(DesignSystemOptionValue(Parent, new[] { (definition.OptionName, value) }));
                        }
                    }
                    else if (Definitions.Length == 2)
                    {
                        var firstDefinition = Definitions[0];
                        var secondDefinition = Definitions[1];
                        foreach (var firstValue in firstDefinition.OptionValues)
                        foreach (var secondValue in secondDefinition.OptionValues)
                        {
                            m_OptionValues.Add(DesignSystemOptionValue(Parent, new [] {(firstDefinition.OptionName, firstValue), (secondDefinition.OptionName, secondValue)}));
                        }
                    }
                    else
                    {
                        throw new NotImplementedException("More than two options not supported");
                    }
                }
                return m_OptionValues;
            }
        }

        /// <summary>
        /// Returns null when no variant matches the given option pairs.
        /// </summary>
        public DesignSystemConfigurationPropertyValueVariant GetOptionValue(IEnumerable<(string, string)> options)
        {
            return OptionValues.FirstOrDefault(x => x.IsMatch(options));
        }

        public DesignSystemConfigurationPropertyValueVariant GetOrAddOptionValue(IEnumerable<(string, string)> options)
        {
            // Going through OptionValues first makes sure m_OptionValues has been built, so the
            // add below never targets a null list.
            var varOption = GetOptionValue(options);
            if (varOption == null)
            {
                varOption = new DesignSystemConfigurationPropertyValueVariant(Parent, options.ToArray());
                m_OptionValues.Add(varOption);
            }
            return varOption;
        }

        public DesignSystemConfigurationPropertyValueVariant GetDefaultOptionValue()
        {
            // The first variant built, pairing the first value of each definition; null if nothing
            // was built.
            return OptionValues.FirstOrDefault();
        }

        public DesignSystemOption Clone()
        {
            // Parent and Definitions are passed as the same references. Only the variants are
            // copied, after OptionValues forces the source list to be built.
            return new DesignSystemOption(Parent, Definitions)
            {
                m_OptionValues = new List<DesignSystemConfigurationPropertyValueVariant>(OptionValues.Select(x => x.Clone()).ToList())
            };
        }

        public override string ToString()
        {
            return string.Join(", ", Definitions.Select(o => o.OptionName));
        }
    }
}
