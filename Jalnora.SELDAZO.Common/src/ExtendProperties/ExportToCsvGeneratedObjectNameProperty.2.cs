/*
 * Property type for the name of the generated CSV export object. GetDefaultValue builds that name
 * from a format in the model's global settings. The nested resolver reads the ExportToCsvProperty
 * flag, and the condition and layout properties use it as well, so all three show or hide
 * together.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvGeneratedObjectNameProperty : Property<string>
    {
        /// <summary>
        /// Names of the properties whose changes should make visibility be checked again. Every
        /// resolver instance returns this same array.
        /// </summary>
        private static string[] dependencies;

        static ExportToCsvGeneratedObjectNameProperty()
        {
            dependencies = new[] { "ExportToCsvEnabled" };
        }

        private ExportToCsvProperty ExportToCsvProperty = ExportToCsvProperty.Instance;

        /// <summary>
        /// The model comes from the property bag. The &lt;ObjectName&gt; keyword in the standard
        /// action's format is replaced by objectName and gridName joined with no separator:
        /// "Customer" and "Grid" give "CustomerGrid".
        /// </summary>
        public static string GetDefaultValue(IPropertyBag properties, string objectName, string gridName)
        {
            return GlobalSettings.GetExportCsvStandardAction(ResolverHelper.GetModel(properties)).GeneratedObjectNameFormat.ReplaceKeyword("<ObjectName>", objectName + gridName);
        }

        public override IVisibleResolver VisibleResolver
        {
            get { return new VisibleResolverInstance(ExportToCsvProperty); }
        }

        /// <summary>
        /// Public so that the other export properties can construct it with their own flag
        /// property.
        /// </summary>
        public class VisibleResolverInstance : IVisibleResolver
        {
            private ExportToCsvProperty ExportToCsvProperty;

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public VisibleResolverInstance(ExportToCsvProperty ExportToCsvProperty)
            {
                this.ExportToCsvProperty = ExportToCsvProperty;

            }

            /// <summary>
            /// Visible exactly when the export flag's boolean value is true in the given bag.
            /// </summary>
            public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
            {
                return this.ExportToCsvProperty.GetValue(properties);
            }
        }
    }
}
