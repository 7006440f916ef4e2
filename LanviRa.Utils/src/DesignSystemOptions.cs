/*
 * Describes the design system options, a color variant and a base color, with their allowed
 * values, and turns a chosen pair into a list of option name/value entries. Definitions holds one
 * shared Definition instance per option, and other code reads its option name and value list.
 * ColorScheme, for example, walks ColorVariant.OptionValues to give every color a light and a dark
 * version. The static lists at the end are ready-made option sets of the
 * DesignTokensListenerImpl.Option type.
 */
using System.Collections.Generic;
using System.Linq;
using Genexus.Design.Grammars;

namespace LanviRa.Utils
{
    public static class DesignSystemOptions
    {
        /// <summary>
        /// Convenience overload; a null argument leaves that option out of the result.
        /// </summary>
        public static List<DesignSystemOptions.Value> GetDesignSystemOptions(string colorVariant, string baseColor)
        {
            return GetDesignSystemOptions(new ActiveOptions() { ColorVariant = colorVariant, BaseColor = baseColor });
        }
        /// <summary>
        /// The color variant entry, when present, comes before the base color entry. For example,
        /// ("dark", null) yields one entry, color-variant = dark, and (null, null) yields an empty
        /// list.
        /// </summary>
        public static List<DesignSystemOptions.Value> GetDesignSystemOptions(DesignSystemOptions.ActiveOptions activeOptions)
        {
            List<DesignSystemOptions.Value> result = new List<DesignSystemOptions.Value>();
            if (activeOptions.ColorVariant != null)
                result.Add(new Value(DesignSystemOptions.Definitions.ColorVariant.OptionName, activeOptions.ColorVariant));
            // The base color is added only when it is non-null.
            if (activeOptions.BaseColor != null)
                result.Add(new Value(DesignSystemOptions.Definitions.BaseColor.OptionName, activeOptions.BaseColor));
            return result;
        }

        /// <summary>
        /// An option with its name, the name of a matching domain enum value, and its allowed
        /// values.
        /// </summary>
        public class Definition
        {
            public readonly string OptionName;
            public readonly string OptionDomainEnumValueName;
            public  List<string> OptionValues;
            public Definition(string optionName, string optionDomainEnumValueName, List<string> optionValues)
            {
                this.OptionName = optionName;
                this.OptionDomainEnumValueName = optionDomainEnumValueName;
                // Copies the given list, so later changes to the caller's list do not affect the
                // definition.
                this.OptionValues = new List<string>(optionValues);
            }
            public bool IsValidOptionValue(string optionValue)
            {
                // List.Contains compares exactly: "light" is valid for the color variant, "Light"
                // is not.
                return this.OptionValues.Contains(optionValue);
            }
        }


        /// <summary>
        /// One chosen option; OptionName is a Definition's OptionName and OptionValueName is the
        /// selected value.
        /// </summary>
        public class Value
        {
            public readonly string OptionName;
            public readonly string OptionValueName;
            public Value(string optionName, string optionValueName)
            {
                this.OptionName = optionName;
                this.OptionValueName = optionValueName;
            }
            public override string ToString()
            {
                return string.Concat("Option Name: ", OptionName, " - Value: ", OptionValueName);
            }
        }

        /// <summary>
        /// Shared definition instances. Light, Dark, Violet and VioletFlat are static, while
        /// DefaultValue is reached through the BaseColor instance.
        /// </summary>
        public static class Definitions
        {
            public static readonly EmptyOptionsDefinition EmptyOptions = new EmptyOptionsDefinition();
            public static ColorVariantDefinition ColorVariant = new ColorVariantDefinition();
            public static readonly BaseColorDefinition BaseColor = new BaseColorDefinition();


            /// <summary>
            /// Option named no-options whose only value is none, with an empty domain enum value
            /// name.
            /// </summary>
            public class EmptyOptionsDefinition : DesignSystemOptions.Definition
            {
                private static readonly string m_None = "none";   
                public EmptyOptionsDefinition() : base("no-options", "", new List<string>() { m_None})
                {
                }
                public string None
                {
                    get { return m_None; }
                }
            }
            /// <summary>
            /// Loops over OptionValues add variants in this value order, light then dark.
            /// </summary>
            public class ColorVariantDefinition : DesignSystemOptions.Definition
            {
                private static readonly string m_Light = "light";
                private static readonly string m_Dark = "dark";
                public ColorVariantDefinition() : base("color-variant", "ColorVariant", new List<string>() { m_Light, m_Dark })
                {
                }

                public static string Light
                {
                    get { return m_Light;  }
                }
                public static string Dark
                {
                    get { return m_Dark; }
                }
            }

            /// <summary>
            /// Five base colors. Only Violet and VioletFlat have static accessors; the others are
            /// reachable only through OptionValues.
            /// </summary>
            public class BaseColorDefinition : DesignSystemOptions.Definition
            {
                private static readonly string m_Violet = "violet";
                private static readonly string m_VioletFlat = "violetflat";
                private static readonly string m_Green = "green";
                private static readonly string m_SkyBlue = "skyblue";
                private static readonly string m_Red = "red";
                public BaseColorDefinition() : base("base-color", "BaseColor", new List<string>() { m_Violet, m_VioletFlat, m_Green, m_SkyBlue , m_Red})
                {
                }

                public static string Violet
                {
                    get { return m_Violet; }
                }

                public static string VioletFlat
                {
                    get { return m_VioletFlat; }
                }
                /// <summary>
                /// Violet is the base color paired with Light when ColorScheme and SchemeColor look
                /// for a default version or default.
                /// </summary>
                public string DefaultValue
                {
                    get { return Violet;  }

                }

            }

        }

        /// <summary>
        /// Shared ready-made lists: no options, or a single color-variant option set to light or to
        /// dark.
        /// </summary>
        public static readonly List<DesignTokensListenerImpl.Option> Empty = new List<DesignTokensListenerImpl.Option>();
        public static readonly List<DesignTokensListenerImpl.Option> LightColorScheme = new List<DesignTokensListenerImpl.Option>() { new DesignTokensListenerImpl.Option() { Name = DesignSystemOptions.Definitions.ColorVariant.OptionName, Value = DesignSystemOptions.Definitions.ColorVariantDefinition.Light } };
        public static readonly List<DesignTokensListenerImpl.Option> DarkColorScheme = new List<DesignTokensListenerImpl.Option>() { new DesignTokensListenerImpl.Option() { Name = DesignSystemOptions.Definitions.ColorVariant.OptionName, Value = DesignSystemOptions.Definitions.ColorVariantDefinition.Dark } };
        public static readonly List<Value> EmptyDesignSystemOptions = new List<Value>();

        /// <summary>
        /// Option choice passed by value; a null field means that option is not set.
        /// </summary>
        public struct ActiveOptions
        {
            public string ColorVariant;
            public string BaseColor;
        }

    }
}
