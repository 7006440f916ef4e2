/*
 * Declares an abstract string property whose static constructor sets PropertyName to
 * "NoResultsFoundText".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NoResultsFoundTextProperty : Property<string>
    {
        static NoResultsFoundTextProperty()
        {
            PropertyName = "NoResultsFoundText";
        }
    }
}
