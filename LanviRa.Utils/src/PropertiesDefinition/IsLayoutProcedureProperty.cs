/*
 * Shows the layout flag under the LanviRa category and provides a shared visibility resolver. The
 * resolver makes dependent properties appear only when the flag is true in the same bag.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// The same stored layout flag, shown under the general LanviRa category for procedures.
    /// </summary>
    public class IsLayoutProcedureProperty : IsLayoutPropertyBase
    {
        public static readonly IsLayoutProcedureProperty Instance = new IsLayoutProcedureProperty();

        private IsLayoutProcedureProperty() {
            this.Category = Categories.LanviRa;
        }

        /// <summary>
        /// This is a shared resolver instance; other properties, such as the filter-columns-per-row
        /// property, assign it so that they show only for layout objects.
        /// </summary>
        public static readonly LocalVisibleResolver VisibleWhenIsLayoutProcedure = new LocalVisibleResolver();

        public class LocalVisibleResolver : IVisibleResolver
        {
            /// <summary>
            /// The dependency is the base key "LanviRa_IsLayout", so a change to the stored flag
            /// from either subclass triggers a recheck of visibility.
            /// </summary>
            static private string[] dependencies = new[] { IsLayoutProcedureProperty.Name };

            public bool IsVisible(IPropertyBag properties)
            {
                // The value returned is simply the stored flag, which defaults to false, so
                // dependent properties start hidden.
                return IsLayoutProcedureProperty.Instance.GetValue(properties);
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }
        }
    }
}
