/*
 * Abstract string property whose static constructor, run once before first use, sets PropertyName
 * to "NoResultsFoundText".
 */
using Artech.Architecture.UI.Framework.Properties;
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
