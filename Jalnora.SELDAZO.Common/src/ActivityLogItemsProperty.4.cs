using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using GarmeLin.WorkWithDevices;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Holds the logged items, shown only when activity logging is defined.
    /// </summary>
    public class ActivityLogItemsProperty : Property<ActivityLogItemsCollection>
    {
        public static ActivityLogItemsProperty Instance { get; }
        public static PropDefinition PropertyDefinition => Instance.Definition;

        static ActivityLogItemsProperty()
        {
            Instance = new ActivityLogItemsProperty();
        }

        public override ActivityLogItemsCollection GetValue(IPropertyBag kbobject)
        {
            // When logging is not defined, callers get an empty collection rather than any stored
            // items, so stale items are ignored.
            if (!IsVisible(kbobject))
                return ActivityLogItemsCollection.Empty;

            return base.GetValue(kbobject);
        }

        public bool IsVisible(IPropertyBag kbobject)
        {
            return Instance.VisibleResolver.IsVisible(kbobject);
        }

        class Resolver : IVisibleResolver
        {
            private static readonly string[] dependencies;

            static Resolver()
            {
                // Visibility is recomputed only when the activity log setting changes.
                dependencies = new[] { "K2BActivityLog" };
            }

            public string[] GetDependencies() { return dependencies; }

            public bool IsVisible(IPropertyBag properties)
            {
                return ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.Defined;
            }
        }
    }
}
