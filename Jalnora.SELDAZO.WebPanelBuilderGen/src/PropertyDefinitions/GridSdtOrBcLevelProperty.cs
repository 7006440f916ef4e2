/*
 * Defines the SDT or BC level as a string registered under LevelGridSDT, visible only while the
 * grid references an SDT or transaction.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GridSdtOrBcLevelProperty : Property<string>
	{
		public const string Name = "LevelGridSDT";
		public const string DisplayName = "SDT or BC Level";

		public static readonly GridSdtOrBcLevelProperty Instance = new GridSdtOrBcLevelProperty();

		protected GridSdtOrBcLevelProperty() :
			base(Name, DisplayName)
		{
			ReturnDefault = ReturnDefaultOption.OnResolverSet;

			VisibleResolver = GridSdtOrBcProperty.VisibleRelatedProperty;
		}
	}
}
