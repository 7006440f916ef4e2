/*
 * Defines the "ResponsiveTheme" property, which holds a theme reference restricted to style object
 * types and does not allow none. Its default is computed by MyResolvers from the model and from
 * the design system family. Aries and Orion use the model's default style references. Flat looks
 * up the theme names in a constant list, and every other family leaves the default null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework.References;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ResponsiveWebThemeProperty : Property<ThemeWebReference>
    {
        public static ResponsiveWebThemeProperty Instance { get; private set; }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private ResponsiveWebThemeProperty() : base("ResponsiveTheme", "Responsive Theme")
        {
            this.Category = "\\General\\Responsive Web Form";
            this.DefaultResolver = new MyResolvers();
            this.ObjectTypes = StyleObject.Types;
            // None is not accepted, objects must exist, no references are declared, and the picker
            // is not limited to the root module.
            this.ReferenceAttribute.AllowNone = false;
            this.ReferenceAttribute.AllowMissingObject = false;
            this.ReferenceAttribute.DeclareReferences = ReferenceType.None;
            this.ReferenceAttribute.ShowOnlyRootModule = false;
        }

        /// <summary>
        /// The static constructor assigns Instance before first use, so PropertyDefinition can read
        /// it safely.
        /// </summary>
        static ResponsiveWebThemeProperty()
        {
            Instance = new ResponsiveWebThemeProperty();
        }

        public class MyResolvers : IDefaultResolver
        {
            /// <summary>
            /// The default depends on "Theme" and "Model", so a change to either triggers a new
            /// computation.
            /// </summary>
            private readonly string[] _dependencies = new[] { "Theme", "Model" };

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                var model = ResolverHelper.GetModel(properties);
                if (model != null)
                {
                    // The family may itself come from the design system family's own default
                    // resolver, and that default depends on the model.
                    var designSystemFamily = DesignSystemFamilyProperty.Instance.GetValue(properties);

                    if (designSystemFamily == DesignSystemFamily.SELDAZOAries)
                    {
                        value = StyleObject.GetDefaultAriesStyleReference(model);
                    }
                    else if (designSystemFamily == DesignSystemFamily.SELDAZOOrion)
                    {
                        value = StyleObject.GetDefaultOrionStyleReference(model);
                    }
                    else if (designSystemFamily == DesignSystemFamily.SELDAZOFlat)
                    {
                        string[] defaultThemes = Constants.DefaultThemes.FlatThemes;
                        // Each name found in the model overwrites value, so the last listed theme
                        // that exists wins; with names A and B both present, B is chosen.
                        foreach (string defaultTheme in defaultThemes)
                        {
                            Theme theme;
                            if ((theme = Theme.Get(model, defaultTheme)) != null)
                            {
                                value = new KBObjectReference(theme.Key);
                            }
                        }
                    }
                }

                // True is returned even when value is still null, as happens when there is no
                // model, the family is Legacy, or no flat theme is found.
                return true;
            }

            public string[] GetDependencies()
            {
                return _dependencies;
            }
        }
    }
}
