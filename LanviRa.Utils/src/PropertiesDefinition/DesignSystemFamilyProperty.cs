/*
 * Defines the "DefaultUXConfiguration" property that holds a DesignSystemFamily, together with
 * helpers for it. Its default is not fixed: a private resolver calls back into GetDefaultValue,
 * which looks at the object's model and picks SELDAZOFlat for responsive models and Legacy
 * otherwise. FromString turns a theme name into a family and always returns a value, and
 * IsResponsive classifies a family.
 */
using System;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DesignSystemFamilyProperty : Property<DesignSystemFamily>
    {
        public static DesignSystemFamilyProperty Instance { get; } = new DesignSystemFamilyProperty();

        /// <summary>
        /// Every family other than Legacy counts as responsive, including any value that is later
        /// added to the enum.
        /// </summary>
        public static bool IsResponsive(DesignSystemFamily designSystemFamily)
        {
            return designSystemFamily != DesignSystemFamily.Legacy;
        }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private DesignSystemFamilyProperty() : base("DefaultUXConfiguration", "Design System Family")
        {
            this.Category = "\\General\\UX";
            // The resolver is wired here, so the default is computed from the owning bag rather
            // than stored as a constant.
            this.DefaultResolver = new DesignSystemFamilyDefaultResolver();
        }

        /// <summary>
        /// Returns false and leaves value null when no model can be found for the bag. Otherwise it
        /// returns true, giving SELDAZOFlat when the model is responsive and Legacy when it is not.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;

            var model = KBObjectUtils.GetModel(properties);
            if(model != null)
            {
                value = WebFormDefaultsProperty.IsResponsive(model) ? DesignSystemFamily.SELDAZOFlat : DesignSystemFamily.Legacy;
            }

            return value != null;
        }

        /// <summary>
        /// Case-insensitive parse of the enum name. An unknown or null name falls back to
        /// SELDAZOFlat for "SELDAZOFlatCompact" and to SELDAZOOrion for anything else, so this
        /// never throws.
        /// </summary>
        public static DesignSystemFamily FromString(string themeName)
        {
            try
            {
                // Enum.Parse with ignoreCase also accepts numeric text: "7" yields a cast value
                // even if no member has that number. A null name throws, and the catch handles it.
                return (DesignSystemFamily)Enum.Parse(typeof(DesignSystemFamily), themeName, true);
            }
            catch (Exception)
            {
                if (string.Compare(themeName, "SELDAZOFlatCompact", true, CultureInfo.InvariantCulture) == 0)
                    return DesignSystemFamily.SELDAZOFlat;
                return DesignSystemFamily.SELDAZOOrion;
            }
        }

        private class DesignSystemFamilyDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// The default is derived from the model, so "Model" is the only dependency listed.
            /// </summary>
            readonly string[] _dependencies = new[] { "Model" };

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                return DesignSystemFamilyProperty.Instance.GetDefaultValue(properties, out value);
            }

            public string[] GetDependencies()
            {
                return _dependencies;
            }
        }
    }
}
