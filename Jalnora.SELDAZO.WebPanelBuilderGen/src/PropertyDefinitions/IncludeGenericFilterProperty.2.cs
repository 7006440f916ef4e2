using System;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.Resources;
using Jalnora.Elderen.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using WebPanelDesignerSettings = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Class for IncludeGenericFilter property.
    /// </summary>
    public class IncludeGenericFilterProperty : IncludeGenericFilterPropertyBase
    {
        /// <summary>
        /// Grids that do not support generic filters.
        /// </summary>
        static protected BaseGridNode.GridType_Enum[] InvalidGridTypes = { BaseGridNode.GridType_Enum.DataProviderGrid, BaseGridNode.GridType_Enum.SDTGrid };

        /// <summary>
        /// Determines whether the LayoutObject associated with the Filters node supports generic filters.
        /// </summary>
        /// <param name="node">Filters node.</param>
        /// <returns>True if the associated LayoutObject supports generic filters; false otherwise.</returns>
        private static bool LayoutSupportsGenericFilters(object node)
        {
            // The default resolver passes in a node that is already known to be a FiltersNode. The
            // visibility resolver can pass null when the owner is some other kind of node.
            if (node == null)
            {
                return false;
            }

            // Generic filters are offered only when the web form renders with Blaze. Any other
            // generator turns them off even if the layout supports them.
            if (((WebFormNode)(((BaseDesignerNode)node).FormDesignerPart.RootElement)).WebFormGenerator != ObjectDesigner.Interop.WebFormGenerators_Enum.RenderWebFormWithBlaze)
            {
                return false;
            }

            // This cast throws if the node is not a FiltersNode. The callers in this class only
            // pass FiltersNode or null.
            var filterContext = ((FiltersNode)node).FilterContext;
            var layoutObject = filterContext?.GetLayoutObject();
            return (layoutObject != null) && layoutObject.SupportsGenericFilters;
        }


        /// <summary>
        /// The static fields are assigned here before any resolver reads them. If the dependencies
        /// field were still null, resolvers would not react to changes of the parent.
        /// </summary>
        static IncludeGenericFilterProperty()
        {
            Instance = new IncludeGenericFilterProperty();
            
            // The sibling generic filter properties depend on this resolver, so their visibility
            // follows the IncludeGenericFilter value.
            GenericFilterPropertyVisibility = new GenericFilterPropertyVisibleResolver();

            // The default is recalculated when the filters node is moved under a different parent,
            // because the grid type decides the value.
            dependencies = new[] { "OnParentChange" };
        }

        
        /// <summary>
        /// Class for Table GenericFilter default property resolver.
        /// </summary>
        private class MyDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Gets the default value resolver dependencies.
            /// </summary>           
            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Gets the default value for the GenericFilter property from the WebPanel designer settings for the WebPanel.
            /// </summary>
            /// <param name="properties">Property bag where the property belongs.</param>
            /// <param name="value">Default value fot GenericFilter property from the WebPanel designer settings for the WebPanel.</param>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Every early exit gives an explicit default of false, so the method never reports
                // that it has no value.
                value = false;

                FiltersNode filtersNode = properties.GetOwnerNode() as FiltersNode;
                if (filtersNode == null || !LayoutSupportsGenericFilters(filtersNode))
                {
                    return true;
                }

                // When the settings are missing, this check counts as enabled. Only an explicit
                // false in the settings forces the default off.
                if (!(filtersNode.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()?.IncludeGenericFilter ?? true))
                {
                    return true;
                }

                // A filters node that is not directly under a grid gets false.
                BaseGridNode gridNode = filtersNode.Parent as BaseGridNode;
                if (gridNode == null)
                {
                    return true;
                }

                // The default is true for every grid type except DataProviderGrid and SDTGrid. For
                // example, an SDTGrid parent gives false.
                value = !InvalidGridTypes.Contains(gridNode.GridType);

                return true;
            }
        }

        /// <summary>
        /// Class that determines if the GenericFilter property is visible based on whether the node's associated LayoutObject
        /// supports generic filters.
        /// </summary>
        private class MyVisibleResolver : IVisibleResolver
        {
            /// <summary>
            /// Gets the dependencies in the properties that IVisibleResolver uses.
            /// </summary>
            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Determines whether the GenericFilter property is visible based on whether the node's associated LayoutObject
            /// supports generic filters.
            /// </summary>
            /// <param name="properties">Property bag where the property belongs.</param>
            /// <returns>True if the node's associated LayoutObject supports generic filters; false otherwise.</returns>
            public bool IsVisible(IPropertyBag properties)
            {
                FiltersNode filtersNode = properties.GetOwnerNode() as FiltersNode;

                // Null from a non-filters owner returns false, which hides the property.
                return LayoutSupportsGenericFilters(filtersNode);
            }
        }

        public class GenericFilterPropertyVisibleResolver : IVisibleResolver
        {
            static readonly string[] genericFilterPropertyDependencies = new[] { "IncludeGenericFilter" };

            /// <summary>
            /// Gets the dependencies in the properties that IVisibleResolver uses.
            /// </summary>
            public string[] GetDependencies()
            {
                return genericFilterPropertyDependencies;
            }

            /// <summary>
            /// Determines whether the generic filter properties are visible based on the IncludeGenericFilter value
            /// of the owner Filters node.
            /// </summary>
            /// <param name="properties">Property bag where the property belongs.</param>
            /// <returns>True if the owner Filters node includes the generic filter; false otherwise.</returns>
            public bool IsVisible(IPropertyBag properties)
            {
                // If the owner is not a FiltersNode, these properties are hidden.
                return (properties.GetOwnerNode() as FiltersNode)?.IncludeGenericFilter ?? false;
            }
        }
    }
}
