/*
 * Defines a singleton boolean property whose resolver extends the Collapsible resolver. The
 * property shows only when Title is non-empty and Collapsible is true.
 */
using System.Linq;
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
	public class StartCollapsedProperty : Property<bool>
	{
		#region Fields

		//Singleton
		static StartCollapsedProperty() { Instance = new StartCollapsedProperty(); }
		#region Classes

		private class LocalVisibleResolver : CollapsibleProperty.LocalVisibleResolver
		{
			public override string[] GetDependencies()
			{
				// Appends Collapsible to the inherited Title dependency, which gives { "Title",
				// "Collapsible" }.
				return base.GetDependencies().Append("Collapsible").ToArray();
			}

			public override bool IsVisible(IPropertyBag properties)
			{
				// Short-circuits, so Collapsible is read only when a title is present.
				return base.IsVisible(properties) && properties.GetPropertyValue<bool>("Collapsible");
			}
		}
		#endregion
		#endregion
	}
}
