/*
 * Declares an abstract string-valued property type that adds nothing to its base.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemComponentTitleProperty : LanviRa.Utils.Property<string>
    {
    }
}
