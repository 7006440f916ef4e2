/*
 * Defines a flag, registered under the name GetSDTOnGridPaging and false by default, that is
 * visible only when the grid has an SDT or transaction reference set.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GetSdtOrBcOnGridPagingProperty : Property<bool>
	{
		public static readonly GetSdtOrBcOnGridPagingProperty Instance = new GetSdtOrBcOnGridPagingProperty();

		protected GetSdtOrBcOnGridPagingProperty()
			: base("GetSDTOnGridPaging", "Get SDT or BC on grid paging")
		{
			DefaultValue = false;
			ReturnDefault = ReturnDefaultOption.OnResolverSet;

			VisibleResolver = GridSdtOrBcProperty.VisibleRelatedProperty;
		}
	}
}
