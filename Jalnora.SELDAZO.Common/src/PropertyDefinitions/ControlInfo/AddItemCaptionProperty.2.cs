/*
 * Declares an abstract string-valued property type that adds nothing to its base.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemCaptionProperty : LanviRa.Utils.Property<string>
    {
    }
}
