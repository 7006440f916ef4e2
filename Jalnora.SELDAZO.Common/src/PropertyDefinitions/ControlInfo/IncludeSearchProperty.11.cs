/*
 * Abstract Boolean property; its static constructor sets PropertyName to "IncludeSearch" before
 * first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class IncludeSearchProperty : Property<bool>
    {
        static IncludeSearchProperty()
        {
            PropertyName = "IncludeSearch";
        }
    }
}
