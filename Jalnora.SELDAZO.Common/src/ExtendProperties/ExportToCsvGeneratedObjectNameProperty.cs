/*
 * Computes the default text of a string property, and decides when that property is shown.
 * GetDefaultValue takes the model's CSV-export standard action and fills its
 * GeneratedObjectNameFormat, replacing the <ObjectName> keyword with the object name joined to the
 * grid name. The static constructor sets the shared dependencies array to ExportToCsvEnabled. The
 * nested resolver returns that array and shows the property only while an ExportToCsvProperty
 * reads true in the same bag.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Common.Util;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract partial class ExportToCsvGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(IPropertyBag properties, string objectName, string gridName)
		{
			// The two names are joined with no separator, so objectName "Orders" and gridName
			// "Grid1" put "OrdersGrid1" in place of the keyword.
			return GlobalSettings.GetExportCsvStandardAction(properties.GetModel()).GeneratedObjectNameFormat.ReplaceKeyword($"<ObjectName>", objectName + gridName);
		}
		static ExportToCsvGeneratedObjectNameProperty()
		{
			// A static constructor runs once, before the type is first used, so this array is set
			// before any resolver returns it.
			dependencies = new string[] { "ExportToCsvEnabled" };
		}
		public partial class VisibleResolverInstance : IVisibleResolver
		{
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
				// A false flag hides the property.
				return this.ExportToCsvProperty.GetValue(properties);
			}
		}
	}
}
