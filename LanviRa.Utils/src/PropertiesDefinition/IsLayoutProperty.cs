using System;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Shared base for the layout flags; both subclasses use the same key "LanviRa_IsLayout", so
    /// they read and write the same stored value.
    /// </summary>
    public  abstract class IsLayoutPropertyBase: Property<bool>
    {
        public const string Name = "LanviRa_IsLayout";

        protected IsLayoutPropertyBase() : base(Name, DisplayName: "Is Layout Object")
        {
            this.DefaultValue = false;
        }
    }

    /// <summary>
    /// Layout flag shown under the Layout category.
    /// </summary>
    public class IsLayoutProperty : IsLayoutPropertyBase
    {
        public static readonly IsLayoutProperty Instance = new IsLayoutProperty();

        private IsLayoutProperty()
        {
            this.Category = Categories.Layout;
        }
    }
}
