/*
 * Ties a property's visibility and default value to another property that holds a description.
 * Both nested resolvers take that description property's name, return it as their single
 * dependency, and read its current value from the property bag on every call. The visible resolver
 * shows the property only when the trimmed description matches DynamicDescriptionResolver's
 * dynamic-description pattern. The default resolver computes the value through
 * DynamicDescriptionResolver.GetDescriptionValue, using the model the bag belongs to.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.ModelMetadata.WebPanel.Named.Events;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Language.Parser.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class CalculatedDescriptionProperty : Property<string>
    {
        class LocalVisibleResolver : IVisibleResolver
        {
            private readonly string[] dependencies;
            private readonly string descriptionPropertyName;

            public LocalVisibleResolver(string descriptionPropertyName)
            {
                // The single entry names the description property this resolver reads, and
                // GetDependencies returns this same array on every call.
                dependencies = new string[] {descriptionPropertyName};
                this.descriptionPropertyName = descriptionPropertyName;
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                var value = properties.GetPropertyValue<string>(descriptionPropertyName);

                // A null description hides the property, and trimming first means surrounding
                // spaces cannot change whether the pattern matches.
                return value != null && DynamicDescriptionResolver.DynamicDescriptionRegexp.IsMatch(value.Trim());
            }
        }
        class LocalDefaultResolver : IDefaultResolver
        {
            private readonly string[] dependencies;
            private readonly string descriptionPropertyName;

            public LocalDefaultResolver(string descriptionPropertyName)
            {
                dependencies = new string[] {descriptionPropertyName};
                this.descriptionPropertyName = descriptionPropertyName;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The description is passed untrimmed and possibly null, and the method always
                // returns true, so whatever GetDescriptionValue yields becomes the default.
                value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>(descriptionPropertyName), PropertyBag.Model(properties));

                return true;
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }
        }
    }
}
