using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using GarmeLin.WorkWithDevices;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Design-time property for the log entry class, stored as the enum value's name, shown only
    /// when activity logging is defined.
    /// </summary>
    public class ActivityLogClassProperty : Property<string>
    {
        public static ActivityLogClassProperty Instance { get; }
        public static PropDefinition PropertyDefinition => Instance.Definition;

        static ActivityLogClassProperty()
        {
            Instance = new ActivityLogClassProperty();
            // Visibility and default are recomputed when either of these properties changes.
            dependencies = new[] { "K2BActivityLog", "ActivityLogValue" };
        }

        class VisibleResolverClass : IVisibleResolver
        {
            public string[] GetDependencies() { return dependencies; }

            public bool IsVisible(IPropertyBag properties)
            {
                return ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.Defined;
            }
        }

        class ValuesResolverClass : IValuesResolver
        {
            /// <summary>
            /// Values are stored and displayed as the same string, so name and value map one to
            /// one.
            /// </summary>
            public string GetNameFromValue(object value) { return (string)value; }
            public bool GetNonExclusiveValuesSupported() { return false; }
            public object GetValueFromName(string name) { return name; }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Choices come from the standard entry class domain in the current model, so they
                // track that domain's enumerated values.
                var domain = KBObjectUtils.GetStandardObject<Domain>(Context.Model, Constants.ActivityLog.EntryClassDomain);
                foreach (EnumValue v in KBObjectUtils.GetEnumeratedDomainValues(domain))
                {
                    yield return new ValuesItem(v.Name, v.Name);
                }
            }
        }

        class DefaultResolverClass : IDefaultResolver
        {
            public string[] GetDependencies() { return dependencies; }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Always supplies object access as the default, whether or not that name is still
                // among the domain's values.
                value = "ObjectAccess";
                return true;
            }
        }
    }
}
