/*
 * Declares the export-to-CSV property types. Only the generated object name property carries logic
 * here: it builds a default name from a format setting, and it is visible only while the export
 * property is true.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract partial class ExportToCsvProperty : Property<bool>
	{

	}

	public abstract partial class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
	{

	}

	public abstract class ExportToCsvConditionProperty : Property<Code>
	{

	}

	public abstract partial class ExportToCsvGeneratedObjectNameProperty : Property<string>
	{
		static ExportToCsvGeneratedObjectNameProperty()
		{
			// The visibility resolver returns this array as its dependencies, which ties the name
			// property's visibility to ExportToCsvEnabled.
			dependencies = new string[] { "ExportToCsvEnabled" };
		}

		public static string GetDefaultValue(string objectName, string gridName)
		{
			// objectName and gridName are joined with no separator before substitution. For
			// example, "Invoice" and "Grid1" give "InvoiceGrid1" in place of <ObjectName>.
			return Strings.ReplaceKeyword(GlobalSettings.ExportCsvStandardAction.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}

		public partial class VisibleResolverInstance : IVisibleResolver
		{
			public VisibleResolverInstance(ExportToCsvProperty ExportToCsvProperty)
			{
				this.ExportToCsvProperty = ExportToCsvProperty;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// The name property is visible exactly when the boolean export property in the
				// same bag is true.
				return this.ExportToCsvProperty.GetValue(properties);
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}

	public abstract partial class UniqueProperty : Property<UniqueType>
	{
	}
}
