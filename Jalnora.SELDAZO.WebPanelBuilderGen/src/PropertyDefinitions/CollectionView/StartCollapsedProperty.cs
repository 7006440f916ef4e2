/*
 * Defines the boolean StartCollapsed property, false by default. It extends the Collapsible
 * resolver, so it is shown only when Title is non-empty and Collapsible is true.
 */
using System.Linq;
using Artech.Common.Properties;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    public class StartCollapsedProperty : Property<bool>
    {
		public new const string PropertyName = "StartCollapsed";
		
		public StartCollapsedProperty() : base(PropertyName)
		{
			DefaultValue = false;
			VisibleResolver = new LocalVisibleResolver();
		}
		public static readonly StartCollapsedProperty Instance = new StartCollapsedProperty();

		private class LocalVisibleResolver : CollapsibleProperty.LocalVisibleResolver
		{
			public override string[] GetDependencies()
			{
				// Appending to the base list keeps Title as a dependency and adds Collapsible,
				// giving Title then Collapsible.
				return base.GetDependencies().Append(CollapsibleProperty.PropertyName).ToArray();
			}

			public override bool IsVisible(IPropertyBag properties)
			{
				return base.IsVisible(properties) && properties.GetPropertyValue<bool>(CollapsibleProperty.PropertyName);
			}
		}
	}
}
