/*
 * Declares an empty abstract string property type that sets no property name.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemCaptionProperty : Property<string>
    {

    }
}
