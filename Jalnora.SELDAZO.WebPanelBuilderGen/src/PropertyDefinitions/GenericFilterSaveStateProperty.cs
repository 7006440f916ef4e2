/*
 * Defines a boolean generic filter option that defaults to true and, like the other generic filter
 * properties, is visible only while the generic filter is included.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GenericFilterSaveStateProperty : Property<bool>
	{
		public static readonly GenericFilterSaveStateProperty Instance = new GenericFilterSaveStateProperty();

		private GenericFilterSaveStateProperty()
			: base("GenericFilterSaveState", "Generic filter save state")
		{
			Category = "item\\Generic filter";
			DefaultValue = true;
			VisibleResolver = IncludeGenericFilterProperty.GenericFilterPropertyVisibility;
		}
	}
}
