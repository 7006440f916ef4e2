/*
 * Recognises description values written as a formula such as "=CustomerName.Title" and turns them
 * into text taken from a model attribute. The static constructor builds the shared regex that both
 * helper methods use. The visible resolver shows the property only when the named description
 * property holds such a formula. The default resolver parses the same formula, finds the attribute
 * in the model and returns the chosen text member. Both resolvers are keyed on the description
 * property name given to their constructors.
 */
using System;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public partial class CalculatedDescriptionProperty : LanviRa.Utils.Property<string>
    {
        static CalculatedDescriptionProperty()
        {
            PropertyName = "CalculatedDescription";
            // Group 1 captures the attribute name, which must start with an upper-case letter, and
            // group 2 captures the member name. The pattern is not anchored, so a formula anywhere
            // in the string still matches.
            formulaMatcher = new Regex("=([A-Z][A-Za-z0-9_]*).(ContextualTitle|Description|Title|ColumnTitle)");
        }

        private static bool IsDynamicPropertyValue(object value)
        {
            // The null check comes before the cast and the match, so an unset value counts as not
            // dynamic instead of reaching the regex.
            return value != null && formulaMatcher.IsMatch((string) value);
        }

        private static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
        {
            // For "=Price.ColumnTitle", group 1 is "Price" and group 2 is "ColumnTitle"; on
            // failure both outputs are null.
            Match match = formulaMatcher.Match((string)value);
            if (match.Success)
            {
                attName = match.Groups[1].Value;
                propertyName = match.Groups[2].Value;
                return true;
            }
            else
            {
                attName = null;
                propertyName = null;
                return false;
            }
        }

        private partial class LocalVisibleResolver : IVisibleResolver
        {
            public LocalVisibleResolver(string descriptionPropertyName)
            {
                this.descriptionPropertyName = descriptionPropertyName;
            }

            public string[] GetDependencies()
            {
                return new string[] { descriptionPropertyName };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return IsDynamicPropertyValue(properties.GetPropertyValue<string>(descriptionPropertyName));
            }
        }

        private partial class LocalDefaultResolver : IDefaultResolver
        {
            public LocalDefaultResolver(string descriptionPropertyName)
            {
                this.descriptionPropertyName = descriptionPropertyName;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                string attName;
                string propertyName;
                // Parses the current description value. If it is not a formula, the attribute is
                // not found, or no branch below matches, control falls through to an empty string
                // and false.
                if (GetDynamicPropertyParameters(properties.GetPropertyValue<string>(descriptionPropertyName), out attName, out propertyName))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), attName);
                    if (att != null)
                    {
                        if (propertyName == "Title")
                        {
                            value = att.Title;
                            return true;
                        }
                        else if (propertyName == "Description")
                        {
                            value = att.Description;
                            return true;
                        }
                        else if (propertyName == "ContextualTitle")
                        {
                            value = att.ContextualTitleProperty;
                            return true;
                        }
                        else if (propertyName == "ColumnTitle")
                        {
                            value = att.ColumnTitle;
                            return true;
                        }
                    }
                }

                value = string.Empty;
                return false;
            }

            public string[] GetDependencies()
            {
                return new string[] { descriptionPropertyName };
            }
        }
    }
}
