/*
 * Its static constructor gives the OverflowMenuPosition property its name and creates its single
 * shared Instance, once per type.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
	using LanviRa.Utils;

	public partial class OverflowMenuPositionProperty : Property<OverflowMenuPositionEnum>
	{
		static OverflowMenuPositionProperty()
		{
			PropertyName = "OverflowMenuPosition";
			Instance = new OverflowMenuPositionProperty();
		}
	}
}
