/*
 * Declares a boolean property with no resolvers or object type limits. The static constructor only
 * creates its shared Instance.
 */
#region Artech Usings

using LanviRa.Utils;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Packaging;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class GridPullToRefreshProperty : Property<bool>
    {
        static GridPullToRefreshProperty()
        {
            Instance = new GridPullToRefreshProperty();
        }
    }
}
