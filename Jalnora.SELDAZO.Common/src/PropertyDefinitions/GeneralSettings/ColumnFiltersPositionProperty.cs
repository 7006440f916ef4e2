/*
 * A singleton setting under General\Filters that chooses where column filters go, defaulting to
 * TitleMenu; it has no resolvers, so the default is fixed.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings
{
	public class ColumnFiltersPositionProperty : Property<ColumnFiltersPosition>
	{
		#region PropertyName
		public const string PropertyName = "ColumnFiltersPosition";
		#endregion

		#region Constructors
		protected ColumnFiltersPositionProperty() : base(PropertyName)
		{
			Category = @"\General\Filters";
			DefaultValue = ColumnFiltersPosition.TitleMenu;
		}
		#endregion

		#region Properties
		public static readonly ColumnFiltersPositionProperty Instance = new ColumnFiltersPositionProperty();
		#endregion
	}
}
