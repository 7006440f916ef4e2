/*
 * Abstract string property naming a generated object, with a default built from the model's
 * CSV-export settings. Its visibility follows a linked ExportToCsvProperty. The default fills the
 * <ObjectName> keyword of a configured format with the object and grid names. The nested resolver
 * returns the dependency list set by the static constructor.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvGeneratedObjectNameProperty : Property<string>
    {
		public ExportToCsvProperty ExportToCsvProperty { get; set; }
		public static new string GetDefaultValue(IPropertyBag properties, string objectName, string gridName)
		{
			// Object and grid names are joined with no separator: "Orders" and "Grid1" give
			// "OrdersGrid1" in place of <ObjectName>.
			return Strings.ReplaceKeyword(GlobalSettings.GetExportCsvStandardAction(ResolverHelper.GetModel(properties)).GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}

		static ExportToCsvGeneratedObjectNameProperty()
		{
			// Set once per type; the nested resolver hands back this same array.
			dependencies = new string[]{ "ExportToCsvEnabled" };
		}

		public new class VisibleResolverInstance : IVisibleResolver
		{
			public ExportToCsvProperty ExportToCsvProperty { get; set; }

			public string[] GetDependencies()
			{
				return ExportToCsvGeneratedObjectNameProperty.dependencies;
			}

			public VisibleResolverInstance(ExportToCsvProperty ExportToCsvProperty)
			{
				this.ExportToCsvProperty = ExportToCsvProperty;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Visible only while the linked boolean reads true for this bag. A null property
				// passed to the constructor throws here.
				return ExportToCsvProperty.GetValue(properties);
			}
		}
	}
}
