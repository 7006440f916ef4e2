/*
 * Defines an internal QueryViewerAutoResizeType property with one shared Instance and a nested
 * visibility resolver that shows it only while the same property bag's AutoResize value is true.
 */
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class QueryViewerAutoResizeTypeProperty : LanviRa.Utils.Property<QueryViewerAutoResizeType>
    {
        private static readonly QueryViewerAutoResizeTypeProperty instance;

        public static QueryViewerAutoResizeTypeProperty Instance { get { return instance; } }

        static QueryViewerAutoResizeTypeProperty() { instance = new QueryViewerAutoResizeTypeProperty(); }

        public class LocalResolver : IVisibleResolver
        {
            /// <summary>
            /// Filled once by the static constructor and returned unchanged, so every caller shares
            /// one array.
            /// </summary>
            static readonly string[] dependencies;

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Visibility follows the AutoResize value of the bag being checked, read as a
                // bool.
                return properties.GetPropertyValue<bool>("AutoResize");
            }

            static LocalResolver()
            {
                dependencies = new[] { "AutoResize" };
            }
        }
    }
}
