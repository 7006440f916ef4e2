/*
 * Defines the Title string property with a null default. Its value decides whether the
 * Collapsible, Icon and StartCollapsed properties are visible.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    public class TitleProperty : Property<string>
    {
		public new const string PropertyName = "Title";
		
		public TitleProperty() : base(PropertyName)
		{
			DefaultValue = null;
		}

		public static readonly TitleProperty Instance = new TitleProperty();

	}
}
