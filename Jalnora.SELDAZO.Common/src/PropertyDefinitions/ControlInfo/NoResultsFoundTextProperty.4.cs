/*
 * Abstract string property whose static constructor sets PropertyName to "NoResultsFoundText"; it
 * declares nothing else, so every other behaviour comes from Property<string>.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Properties.Render;
using Artech.Genexus.Common.Properties.UI;
using Jalnora.SELDAZO.Common.ControlInfo;
using Jalnora.SELDAZO.Common.ControlInfo.Structures;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NoResultsFoundTextProperty : Property<string>
    {
        static NoResultsFoundTextProperty() { PropertyName = "NoResultsFoundText"; }
    }
}
