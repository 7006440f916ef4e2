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
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using WebPanelDesignerSettings = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Class for GenericFilterInviteMessage property.
    /// </summary>
    public class GenericFilterInviteMessageProperty : Property<string>
    {
        /// <summary>
        /// The single shared instance is created once, when the type is first used, and the
        /// property system uses it for every property bag.
        /// </summary>
        static GenericFilterInviteMessageProperty() { Instance = new GenericFilterInviteMessageProperty(); }

        /// <summary>
        /// Class for GenericFilterInviteMessage default property resolver.
        /// </summary>
        private class MyDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Gets the default value resolver dependencies.
            /// </summary>            
            public string[] GetDependencies()
            {
                // Null means no dependencies, so the default is not recomputed when other
                // properties of the node change.
                return null;
            }

            /// <summary>
            /// Gets the default value for the GenericFilterInviteMessage property from the WebPanelDesigner settings for the WebPanel.
            /// </summary>
            /// <param name="properties">Property bag where the property belongs.</param>
            /// <param name="value">Default value fot GenericFilterInviteMessage property from the WebPanelBuilderDesigner settings for the WebPanel.</param>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // When the owner node is not a designer node, or it has no form part, the chain
                // yields null instead of throwing.
                FormDesignerPart obj = (properties.GetOwnerNode() as BaseDesignerNode)?.FormDesignerPart; 
                value = (obj?.GetSettingsProperties<WebPanelDesignerSettings>())?.GenericFilterInviteMessage;

                // False tells the caller there is no default, either because the settings are
                // missing or because the setting itself is null.
                return (value != null);
            }
        }
    }
}
