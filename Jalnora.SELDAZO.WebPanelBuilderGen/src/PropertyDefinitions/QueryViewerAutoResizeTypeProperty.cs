/*
 * Defines the query viewer's auto-resize type under the Appearance category. It is shown only
 * while the boolean AutoResize property in the same bag is true.
 */
using Artech.Common.Helpers;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class QueryViewerAutoResizeTypeProperty : Property<QueryViewerAutoResizeType>
	{
		public static QueryViewerAutoResizeTypeProperty Instance { get; } = new QueryViewerAutoResizeTypeProperty();

		private QueryViewerAutoResizeTypeProperty() : base("AutoResizeType", "Auto resize type")
		{
			Category = ".\\Appearance";
			VisibleResolver = new LocalResolver();
		}

		public class LocalResolver : IVisibleResolver
		{
			/// <summary>
			/// Visibility is checked again whenever AutoResize changes.
			/// </summary>
			static string[] dependencies = { "AutoResize" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Reads the flag by name, so renaming AutoResize breaks this link.
				bool propertyValue = properties.GetPropertyValue<bool>("AutoResize");
				return propertyValue;
			}
		}
	}
}
