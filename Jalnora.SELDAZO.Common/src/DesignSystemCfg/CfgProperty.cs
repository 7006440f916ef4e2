/*
 * Base for design-system settings that pair a CSS property name with a class-style name and track
 * an old and a new value; subclasses supply the names, and PropertiesToSet expands one setting
 * into every name pair that takes the same change.
 */
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public abstract class CfgProperty
    {
        public abstract string BaseCssPropertyName { get; }
        public abstract string BaseClassPropertyName { get; }

        public virtual IEnumerable<(string PropertyName, string ClassPropertyName)> SameValueProperties => null;

        private string m_oldValue;
        public string OldValue
        {
            get => m_oldValue;
            set
            {
                // Setting OldValue also overwrites Value, so assign OldValue first and Value after
                // it, or the new value is replaced.
                m_oldValue = value;
                Value = value;
            }
        }

        private string m_value;
        public virtual string Value
        {
            get => m_value;
            set
            {
                m_value = value;
            }
        }

        /// <summary>
        /// Yields the base pair first, when both names are set, then each SameValueProperties pair,
        /// all carrying the same OldValue and Value; e.g. FontWeight changed from normal to bold
        /// gives (font-weight, font_weight, normal, bold).
        /// </summary>
        public virtual IEnumerable<(string PropertyName, string ClassPropertyName, string OldValue, string Value)> PropertiesToSet
        {
            get
            {
                if (BaseCssPropertyName != null && BaseClassPropertyName != null)
                    yield return (BaseCssPropertyName, BaseClassPropertyName, OldValue, Value);
                if (SameValueProperties != null)
                {
                    foreach (var tuple in SameValueProperties)
                    {
                        yield return (tuple.Item1, tuple.Item2, OldValue, Value);
                    }
                }
            }
        }

        public override string ToString()
        {
            return BaseCssPropertyName + "-" + BaseClassPropertyName;
        }

        /// <summary>
        /// Two settings are equal when both names match, whatever their values; the names also feed
        /// GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CfgProperty other)
            {
                return other.BaseCssPropertyName == BaseCssPropertyName && other.BaseClassPropertyName == BaseClassPropertyName;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return BaseCssPropertyName.GetHashCode() + BaseClassPropertyName.GetHashCode();
        }
    }
}
