/*
 * Abstract boolean property whose static constructor sets PropertyName to "EnableAddItem"; it
 * declares nothing else, so all value handling is inherited from Property<bool>.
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
    public abstract class EnableAddItemProperty : Property<bool>
    {
        static EnableAddItemProperty() { PropertyName = "EnableAddItem"; }
    }
}
