/*
 * Declares a boolean property with no resolvers attached. The static constructor only creates its
 * shared Instance.
 */
#region Artech Usings

using LanviRa.Utils;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Packaging;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class TextblockAutoGrowProperty : Property<bool>
    {
        static TextblockAutoGrowProperty()
        {
            Instance = new TextblockAutoGrowProperty();
        }
    }
}
