/*
 * Holds seven visibility resolvers. Each shows a mode-specific property only while one boolean
 * mode flag on the same element is true, and names that flag as its sole dependency. The tabular
 * delete and tabular update resolvers read the same Delete and Update flags as their non-tabular
 * counterparts, so each pair always agrees.
 */
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
    class ModesDeleteConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Delete");
        }

        /// <summary>
        /// Each call returns a fresh one-element array naming the same flag that IsVisible reads.
        /// </summary>
        public string[] GetDependencies()
        {
            return new string[] { "Delete" };
        }
    }
    class ModesDisplayConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Display");
        }

        public string[] GetDependencies()
        {
            return new string[] { "Display" };
        }
    }
    class ModesExportConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Export");
        }

        public string[] GetDependencies()
        {
            return new string[] { "Export" };
        }
    }
    class ModesInsertConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Insert");
        }

        public string[] GetDependencies()
        {
            return new string[] { "Insert" };
        }
    }
    /// <summary>
    /// Follows the same rule as ModesDeleteConditionResolver, so toggling Delete shows or hides
    /// both properties together.
    /// </summary>
    class ModesTabularDeleteConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Delete");
        }

        public string[] GetDependencies()
        {
            return new string[] { "Delete" };
        }
    }
    /// <summary>
    /// Follows the same rule as ModesUpdateConditionResolver, so toggling Update shows or hides
    /// both properties together.
    /// </summary>
    class ModesTabularUpdateConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Update");            
        }

        public string[] GetDependencies()
        {
            return new string[] { "Update" };
        }
    }
    class ModesUpdateConditionResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            return properties.GetPropertyValue<bool>("Update");
        }

        public string[] GetDependencies()
        {
            return new string[] { "Update" };
        }
    }
}
