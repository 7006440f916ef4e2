/*
 * Abstract base for the string property that names the object generated for a grid's CSV export. A
 * static helper builds the default name from a global format. A nested visibility resolver shows
 * the property only while the associated export flag reads true, and it lists ExportToCsvEnabled
 * as its dependency.
 */
namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common.Entities;
	using LanviRa.Utils;
	using LanviRa.Utils.PropertiesDefinition;
	using LanviRa.Resources;
using Artech.Common.Lists;
using Artech.Architecture.Common.Interfaces;
using Artech.Common.Entities;

	public abstract partial class ExportToCsvGeneratedObjectNameProperty : Property<string>
	{
		protected static readonly string[] dependencies;

		/// <summary>
		/// Replaces the &lt;ObjectName&gt; keyword in the configured format with the object name
		/// followed directly by the grid name, so object "Invoice" and grid "Grid1" substitute
		/// "InvoiceGrid1".
		/// </summary>
		public static string GetDefaultValue(string objectName, string gridName)
		{
			return LanviRa.Utils.Strings.ReplaceKeyword(GlobalSettings.ExportCsvStandardAction.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}

		protected ExportToCsvGeneratedObjectNameProperty(ExportToCsvProperty ExportToCsvProperty)
		{
			this.ExportToCsvProperty = ExportToCsvProperty;
		}


		static ExportToCsvGeneratedObjectNameProperty()
		{
			dependencies = new string[] { "ExportToCsvEnabled" };
		}

		public partial class VisibleResolverInstance : IVisibleResolver, IResolver
		{
			public VisibleResolverInstance(ExportToCsvProperty ExportToCsvProperty)
			{
				this.ExportToCsvProperty = ExportToCsvProperty;
			}

			/// <summary>
			/// Visibility is the stored flag property's value, read from the same property bag
			/// being evaluated.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				return this.ExportToCsvProperty.GetValue(properties);
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}
}
