/*
 * Sets the property's name and its shared instance in a static constructor, before the class is
 * first used.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    public class OverflowMenuPositionProperty : LanviRa.Utils.Property<OverflowMenuPositionEnum>
    {
        static OverflowMenuPositionProperty()
        {
            PropertyName = "OverflowMenuPosition";
            Instance = new OverflowMenuPositionProperty();
        }
    }
}
