/*
 * Defines a string property for the name of a generated CSV-export object. Its default fills a
 * global name format, and it is visible only while the ExportToCsvProperty value is true, with
 * ExportToCsvEnabled as its single dependency.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract partial class ExportToCsvGeneratedObjectNameProperty : LanviRa.Utils.Property<string>
    {
        /// <summary>
        /// Passes the global format, the keyword &lt;ObjectName&gt; and objectName + gridName to
        /// ReplaceKeyword, e.g. "Customer" and "Grid1" give "CustomerGrid1".
        /// </summary>
        public static string GetDefaultValue(string objectName, string gridName)
        {
            return LanviRa.Utils.Strings.ReplaceKeyword(Entities.GlobalSettings.ExportCsvStandardAction.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
        }

        static ExportToCsvGeneratedObjectNameProperty()
        {
            // GetDependencies returns this same array.
            dependencies = new string[] { "ExportToCsvEnabled" };
        }
        public partial class VisibleResolverInstance : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                return dependencies;
            }

            public VisibleResolverInstance(ExportToCsvProperty ExportToCsvProperty)
            {
                this.ExportToCsvProperty = ExportToCsvProperty;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Visible exactly when the bag's ExportToCsvProperty value is true.
                return ExportToCsvProperty.GetValue(properties);
            }
        }
    }
}
