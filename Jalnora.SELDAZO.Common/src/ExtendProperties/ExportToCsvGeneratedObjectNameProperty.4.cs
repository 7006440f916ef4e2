/*
 * Declares an abstract string property for a generated object name and builds its default from a
 * global name format. The nested resolver makes the property visible only while the ExportToCsv
 * boolean read from the property bag is true. The static constructor fills the shared dependencies
 * array that the resolver returns, naming ExportToCsvEnabled as the only entry.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract partial class ExportToCsvGeneratedObjectNameProperty : Property<string>
	{
		public partial class VisibleResolverInstance : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public VisibleResolverInstance(Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty)
			{
				this.ExportToCsvProperty = ExportToCsvProperty;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return this.ExportToCsvProperty.GetValue(properties);
			}
		}

		public static string GetDefaultValue(string objectName, string gridName)
		{
			// Passes objectName and gridName joined with no separator as the value for the
			// <ObjectName> keyword in the format, e.g. "Order" and "Grid" give "OrderGrid".
			return LanviRa.Utils.Strings.ReplaceKeyword(GlobalSettings.ExportCsvStandardAction.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}

		static ExportToCsvGeneratedObjectNameProperty()
		{
			dependencies = new string[] { "ExportToCsvEnabled" };
		}
	}
}
