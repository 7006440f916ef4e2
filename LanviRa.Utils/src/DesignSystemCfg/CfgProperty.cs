/*
 * Base for design-system configuration properties, each tied to a CSS property name and optionally
 * to a token set. Values live in a lazily created DesignSystemOption that holds value variants per
 * combination of option values. Value, Important and OldValue read and write the default variant,
 * while GetOptionValue, UpdateDefault and Reset work on the variant for a list of active options.
 * Group properties either combine Components or share one value across SameValueProperties.
 * PropertiesToSet flattens a group to its leaf properties, and Create builds a property from its
 * type and gives each leaf a fresh Guid that forms its Identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class CfgProperty
    {
        /// <summary>
        /// ClassPropertyName returns this for every property flagged IsCustomProperty, so all
        /// custom properties share one name instead of one derived from their CSS name.
        /// </summary>
        public const string CustomPropertyName = "customCssProperties";

        /// <summary>
        /// Cached result of GxPropertyName, filled on first read and carried over unchanged by
        /// Clone's memberwise copy.
        /// </summary>
        private string m_gxPropertyName;
        /// <summary>
        /// Only read for leaf properties; group properties report the Guid of their first component
        /// or same-value member instead.
        /// </summary>
        private Guid m_guid;
        public readonly string DefaultVariableName;
        /// <summary>
        /// Created on first use through the Option property; Clone gives the copy its own object
        /// from Option.Clone() rather than the same reference.
        /// </summary>
        private DesignSystemOption m_option;

        /// <summary>
        /// Lookup table consulted before the underscore/hyphen swap in GetCssPropertyName and
        /// GetGxPropertyName; keys are Gx names and values CSS names.
        /// </summary>
        static readonly Dictionary<string, string> PropertyNamesMap = new Dictionary<string, string>();

        public enum DelimitOptions { None, Quotes, QuotesOptional }
        /// <summary>
        /// AvailableTokenSets yields all twelve of these names in declaration order.
        /// </summary>
        public static class TokenSets
        {
            public const string Colors = "colors";
            public const string Fonts = "fonts";
            public const string FontSizes = "fontSizes";
            public const string Spacing = "spacing";
            public const string Borders = "borders";
            public const string Shadows = "shadows";
            public const string Radius = "radius";
            public const string MediaQueries = "mediaqueries";
            public const string Times = "times";
            public const string Opacity = "opacity";
            public const string Zindex = "zindez";
            public const string TimingFunction = "timingfunction";
        }
        public abstract CfgPropertyTypes Type { get; }
        public abstract string CssPropertyName { get; }
        public CfgProperty() { }
        /// <summary>
        /// Stores the variable name used as the default value; the parameterless constructor leaves
        /// it null.
        /// </summary>
        public CfgProperty(string variableName) : this()
        {
            DefaultVariableName = variableName;
        }
        public virtual string TokenSet => null;
        public bool HasTokenSet => (TokenSet != null);
        public virtual string GxPropertyName
        {
            get
            {
                // Computed once and cached: a same-value group borrows its first member's name,
                // otherwise the CSS name is converted, e.g. background-color becomes
                // background_color when the map has no entry.
                if (m_gxPropertyName == null)
                {
                    m_gxPropertyName =
                        (this.IsSameValueProperty ? this.SameValueProperties[0].GxPropertyName :
                        GetGxPropertyName(CssPropertyName));
                }
                return m_gxPropertyName;
            }
        }
        /// <summary>
        /// Defaults to false; subclasses returning true make ClassPropertyName return
        /// CustomPropertyName.
        /// </summary>
        public virtual bool IsCustomProperty { get; }
        public virtual DelimitOptions ValueIsDelimited { get; } = DelimitOptions.None;
        public virtual CfgProperty[] SameValueProperties => null;
        protected virtual CfgProperty[] Components { get; private set; } = null;
        /// <summary>
        /// Registers each leaf from PropertiesToSet with the style object using the sizable item's
        /// selector and variable ids, so a group registers its members rather than itself.
        /// </summary>
        public virtual void InitializeCfgProperty(StyleObject styleObject, SizableItem sizableItem)
        {
            foreach (CfgProperty cfgProperty in this.PropertiesToSet)
            {
                styleObject.InitializeCfgProperty(cfgProperty, sizableItem.SelectorType, sizableItem.SelectorId,
                    sizableItem.VariableId, sizableItem.DefaultValueVariableId);
            }
        }
        public virtual bool IsValidValue(string value)
        {
            return true;
        }
        public string ClassPropertyName => (IsCustomProperty ? CustomPropertyName : GxPropertyName);
        public bool IsCompoundProperty => (Components != null);
        public bool IsSameValueProperty => (SameValueProperties != null);
        public bool IsPropertyGroup => IsCompoundProperty || IsSameValueProperty;
        /// <summary>
        /// A value counts as a CSS variable only when the property has a token set and a non-null
        /// id is given.
        /// </summary>
        public bool IsCssVariable(string variableId) => HasTokenSet && (variableId != null);
        public string CssVariableName(string variableId)
        {
            return CssVariableName(TokenSet, variableId);
        }
        public string TokenReference(string variableId)
        {
            return TokenReference(TokenSet, variableId);
        }

        /// <summary>
        /// Drops entries with a null or empty option value name, then looks up the variant matching
        /// the remaining (option, value) pairs.
        /// </summary>
        public DesignSystemConfigurationPropertyValueVariant GetOptionValue(List<DesignSystemOptions.Value> activeDsoValues)
        {
            return GetOptionValue(activeDsoValues
                .Where(ov => !string.IsNullOrEmpty(ov.OptionValueName))
                .Select(v => (v.OptionName, v.OptionValueName)));
        }

        public DesignSystemConfigurationPropertyValueVariant GetOptionValue(IEnumerable<(string OptionName, string OptionValueName)> options)
        {
            return Option.GetOptionValue(options);
        }

        public DesignSystemConfigurationPropertyValueVariant GetOrAddOptionValue(IEnumerable<(string OptionName, string OptionValueName)> options)
        {
            return Option.GetOrAddOptionValue(options);
        }

        public DesignSystemConfigurationPropertyValueVariant GetDefaultOptionValue()
        {
            return Option.GetDefaultOptionValue();
        }


        /// <summary>
        /// Subclasses override this to build an option store over their own option definitions; the
        /// base passes only the property itself.
        /// </summary>
        protected virtual DesignSystemOption GetDesignSystemOption()
        {
            return new DesignSystemOption(this);
        }

        /// <summary>
        /// Built lazily, so a subclass's GetDesignSystemOption override runs on first use rather
        /// than during construction.
        /// </summary>
        private DesignSystemOption Option
        {
            get
            {
                if (m_option == null)
                {
                    m_option = GetDesignSystemOption();
                }
                return m_option;
            }
        }

        public IEnumerable<DesignSystemConfigurationPropertyValueVariant> OptionValues => Option.OptionValues;

        /// <summary>
        /// The variant from GetDefaultOptionValue; Value, Important and OldValue all read and write
        /// through it.
        /// </summary>
        protected DesignSystemConfigurationPropertyValueVariant OptionValueNone => GetDefaultOptionValue();

        public void UpdateDefault(List<DesignSystemOptions.Value> activeDsoValues, string value)
        {
            var optionValue = GetOptionValue(activeDsoValues);
            // The exception message lists only the active options that have a chosen value.
            if (optionValue == null)
                throw new Exception("Could not find option value for options: " +
                    string.Join(", ", activeDsoValues.Where(ov => !String.IsNullOrEmpty(ov.OptionValueName))
                        .Select(ov => ov.ToString()).ToArray()));
            // Value is overwritten only when IsDefault holds, while DefaultValue is updated in
            // every case.
            if (optionValue.IsDefault)
            {
                optionValue.Value = value;
            }
            optionValue.DefaultValue = value;
        }

        /// <summary>
        /// Sets both Value and DefaultValue on the variant matching the active options.
        /// </summary>
        public void Reset(List<DesignSystemOptions.Value> activeDsoValues, string value)
        {
            var optionValue = GetOptionValue(activeDsoValues);
            optionValue.Value = value;
            optionValue.DefaultValue = value;
        }

        public virtual string Value
        {
            get
            {
                return OptionValueNone.Value;
            }
            set
            {
                // Invalid values are ignored without error; a trailing !important is stripped and
                // recorded in Important, e.g. "4px !important" stores 4px with Important true.
                if (IsValidValue(value))
                {
                    OptionValueNone.Value = ParseValue(value, out OptionValueNone.Important);
                }
            }
        }

        public bool Important
        {
            get
            {
                return OptionValueNone.Important;
            }
            set
            {
                OptionValueNone.Important = value;
            }
        }

        public virtual string OldValue
        {
            get
            {
                return OptionValueNone.OldValue;
            }
            // Records the old value, then routes it through the Value setter so validation and
            // !important parsing apply to it as well.
            set
            {
                OptionValueNone.OldValue = value;
                Value = value;
            }
        }

        /// <summary>
        /// True when any variant, not just the default one, reports a change.
        /// </summary>
        public virtual bool Changed()
        {
            return Option.OptionValues.Any(y => y.Changed);
        }

        /// <summary>
        /// The shallow copy keeps the cached name, guid and Components of the source; only the
        /// option store is replaced with its own clone.
        /// </summary>
        public virtual CfgProperty Clone()
        {
            CfgProperty clone = (CfgProperty)MemberwiseClone();
            clone.m_option = Option.Clone();
            return clone;
        }

        /// <summary>
        /// Appends " !important" when flagged; a null value yields null whatever the flag, e.g.
        /// ("4px", true) gives "4px !important".
        /// </summary>
        public static string GetValue(string value, bool important)
        {
            if (value != null)
            {
                return value + (important ? " !important" : string.Empty);
            }
            return null;
        }

        public static string ParseValue(string value, out bool important)
        {
            string ret;
            // Lazy group 1 keeps the text before optional whitespace and a final !important, e.g.
            // "red  !important " gives red with important true; null is matched as empty, fails,
            // and comes back as null.
            Match matchInfo = Regex.Match(value ?? string.Empty, @"(.*?)\s*!important\s*$");
            if (matchInfo.Success)
            {
                ret = matchInfo.Groups[1].Value;
                important = true;
            }
            else
            {
                ret = value;
                important = false;
            }
            return ret;
        }

        /// <summary>
        /// Groups delegate to their first member, so a group and its first leaf share one
        /// Identifier.
        /// </summary>
        Guid Guid
        {
            get
            {
                if (IsCompoundProperty)
                {
                    return this.Components[0].Guid;
                }
                if (IsSameValueProperty)
                {
                    return this.SameValueProperties[0].Guid;
                }
                return m_guid;
            }
            set
            {
                m_guid = value;
            }
        }

        /// <summary>
        /// Format N prints the Guid as 32 hex digits without hyphens, appended to the Pty prefix.
        /// </summary>
        public string Identifier => "Pty" + Guid.ToString("N");

        /// <summary>
        /// Leaf properties yield only themselves; compound groups recurse into each component,
        /// while same-value groups yield their members directly without recursing.
        /// </summary>
        public IEnumerable<CfgProperty> PropertiesToSet
        {
            get
            {
                if (!IsPropertyGroup)
                {
                    yield return this;
                }
                if (Components != null)
                {
                    foreach (CfgProperty subProperty in Components)
                    {
                        foreach (CfgProperty allSubproperty in subProperty.PropertiesToSet)
                        {
                            yield return allSubproperty;
                        }
                    }
                }
                if (SameValueProperties != null)
                {
                    foreach (CfgProperty subProperty in SameValueProperties)
                    {
                        yield return subProperty;
                    }
                }
            }
        }

        public static CfgProperty Create(SizableItem sizableItem)
        {
            return Create(sizableItem.Type, sizableItem.DefaultValueVariableId);
        }

        /// <summary>
        /// Only the six color types receive DefaultValueVariableId; every other listed type ignores
        /// it, and unlisted types throw ArgumentException.
        /// </summary>
        public static CfgProperty Create(CfgPropertyTypes Type, string DefaultValueVariableId)
        {
            CfgProperty result;
            switch (Type)
            {
                case CfgPropertyTypes.PaddingVertical:
                    {
                        result = new PaddingVerticalCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.PaddingTop:
                    {
                        result = new PaddingTopCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.PaddingRight:
                    {
                        result = new PaddingRightCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.PaddingBottom:
                    {
                        result = new PaddingBottomCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.PaddingLeft:
                    {
                        result = new PaddingLeftCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.MarginTop:
                    {
                        result = new MarginTopCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.MarginBottom:
                    {
                        result = new MarginBottomCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.Height:
                    {
                        result = new HeightCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.MinHeight:
                    {
                        result = new MinHeightCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.AlignVertical:
                    {
                        result = new AlignVerticalCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.Font:
                    {
                        result = new FontCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FontFamily:
                    {
                        result = new FontFamilyCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FontSize:
                    {
                        result = new FontSizeCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FontStyle:
                    {
                        result = new FontStyleCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FontWeight:
                    {
                        result = new FontWeightCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.AlignItemsVertical:
                    {
                        result = new AlignItemsVerticalCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FieldWidth:
                    {
                        result = new FieldWidthCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FieldBorders:
                    {
                        result = new FieldBordersCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderTop:
                    {
                        result = new BorderTopCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderRight:
                    {
                        result = new BorderRightCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderBottom:
                    {
                        result = new BorderBottomCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderLeft:
                    {
                        result = new BorderLeftCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.FieldCorners:
                    {
                        result = new FieldCornersCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderTopCorner:
                    {
                        result = new BorderTopCornerCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderRightCorner:
                    {
                        result = new BorderRightCornerCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderBottomCorner:
                    {
                        result = new BorderBottomCornerCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.BorderLeftCorner:
                    {
                        result = new BorderLeftCornerCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.TextTransform:
                    {
                        result = new TextTransformCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.TextColor:
                    {
                        result = new TextColorCfgProperty(DefaultValueVariableId);
                        break;
                    }
                case CfgPropertyTypes.BackgroundColor:
                    {
                        result = new BackgroundColorCfgProperty(DefaultValueVariableId);
                        break;
                    }
                case CfgPropertyTypes.BorderTopColor:
                    {
                        result = new BorderTopColorCfgProperty(DefaultValueVariableId);
                        break;
                    }
                case CfgPropertyTypes.BorderBottomColor:
                    {
                        result = new BorderBottomColorCfgProperty(DefaultValueVariableId);
                        break;
                    }
                case CfgPropertyTypes.BorderLeftColor:
                    {
                        result = new BorderLeftColorCfgProperty(DefaultValueVariableId);
                        break;
                    }
                case CfgPropertyTypes.BorderRightColor:
                    {
                        result = new BorderRightColorCfgProperty(DefaultValueVariableId);
                        break;
                    }
                case CfgPropertyTypes.GenericCorners:
                    {
                        result = new GenericCornersCfgProperty();
                        break;
                    }
                case CfgPropertyTypes.Radius:
                    {
                        result = new RadiusCfgProperty();
                        break;
                    }
                default:
                    throw new ArgumentException($"Do not know how to create a Sizable type of type=\"{Type}\".");
            }
            // Each leaf gets a new Guid; groups need none because their Guid getter reads their
            // first member's.
            foreach (CfgProperty propertyToSet in result.PropertiesToSet)
            {
                propertyToSet.Guid = Guid.NewGuid();
            }
            return result;
        }
        public override string ToString()
        {
            // Shows the default variant's value, e.g. color:red.
            return CssPropertyName + ":" + GetDefaultOptionValue().Value;
        }
        /// <summary>
        /// Values and guids play no part: two properties are equal when their CSS and class
        /// property names match, consistent with GetHashCode.
        /// </summary>
        public override bool Equals(Object obj)
        {
            CfgProperty other = obj as CfgProperty;
            return other != null && (other.CssPropertyName == this.CssPropertyName) &&
                (other.ClassPropertyName == this.ClassPropertyName);
        }
        public override int GetHashCode() => CssPropertyName.GetHashCode() + ClassPropertyName.GetHashCode();

        /// <summary>
        /// Mapped names take precedence; otherwise underscores become hyphens, e.g.
        /// border_top_color becomes border-top-color.
        /// </summary>
        public static string GetCssPropertyName(string gxPropertyName)
        {
            if (gxPropertyName == null)
            {
                return null;
            }
            if (PropertyNamesMap.ContainsKey(gxPropertyName))
            {
                return PropertyNamesMap[gxPropertyName];
            }
            return gxPropertyName.Replace('_', '-');
        }

        public static string GetGxPropertyName(string cssPropertyName)
        {
            if (cssPropertyName == null)
            {
                return null;
            }
            // Reverse search by CSS name; when nothing matches FirstOrDefault returns the default
            // pair, detected by comparing it with an empty KeyValuePair, and hyphens become
            // underscores instead.
            KeyValuePair<string, string> propertyNamesPair = PropertyNamesMap.FirstOrDefault(x => x.Value == cssPropertyName);
            if (!propertyNamesPair.Equals(new KeyValuePair<string, string>()))
            {
                return propertyNamesPair.Value;
            }
            return cssPropertyName.Replace('-', '_');
        }

        /// <summary>
        /// e.g. colors and primary give colors_primary.
        /// </summary>
        public static string CssVariableName(string tokenSet, string variableId)
        {
            return tokenSet + "_" + variableId;
        }

        public static string TokenReference(string tokenSet, string variableId)
        {
            // e.g. colors and primary give $colors.primary.
            return "$" + tokenSet + "." + variableId;
        }

        /// <summary>
        /// Yields all twelve TokenSets names lazily, in declaration order.
        /// </summary>
        public static IEnumerable<string> AvailableTokenSets
        {
            get
            {
                yield return TokenSets.Colors;
                yield return TokenSets.Fonts;
                yield return TokenSets.FontSizes;
                yield return TokenSets.Spacing;
                yield return TokenSets.Borders;
                yield return TokenSets.Shadows;
                yield return TokenSets.Radius;
                yield return TokenSets.MediaQueries;
                yield return TokenSets.Times;
                yield return TokenSets.Opacity;
                yield return TokenSets.Zindex;
                yield return TokenSets.TimingFunction;
            }
        }
    }
}
