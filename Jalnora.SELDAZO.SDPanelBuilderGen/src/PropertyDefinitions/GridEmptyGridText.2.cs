/*
 * Declares a string property and creates its shared Instance once, in the static constructor that
 * runs before the type is first used.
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
    internal class GridEmptyGridText: Property<string>
    {
		
		static GridEmptyGridText()
		{
			Instance = new GridEmptyGridText();
		}
	}
}
