/*
 * Declares a boolean property and creates its single shared Instance in the static constructor,
 * which the runtime runs once before the type is first used.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class GridPullToRefreshProperty: Property<bool>
    {
		
		static GridPullToRefreshProperty()
		{
			Instance = new GridPullToRefreshProperty();
		}
	}
}
