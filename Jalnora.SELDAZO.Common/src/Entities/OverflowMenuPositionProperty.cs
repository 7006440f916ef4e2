/*
 * Defines the OverflowMenuPosition grid property, which defaults to Right and has a shared static
 * Instance.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Entities
{
	public class OverflowMenuPositionProperty : LanviRa.Utils.Property<OverflowMenuPositionEnum>
	{
		/// <summary>
		/// Declared before Instance so that it is already set when Instance's constructor passes it
		/// to the base.
		/// </summary>
		private static readonly string PropertyName = "OverflowMenuPosition";
		public static readonly OverflowMenuPositionProperty Instance = new OverflowMenuPositionProperty();

		public OverflowMenuPositionProperty() : base(PropertyName, PropertyName)
		{
			Category = "item\\Grid";
			DefaultValue = OverflowMenuPositionEnum.Right;
		}
	}
}
