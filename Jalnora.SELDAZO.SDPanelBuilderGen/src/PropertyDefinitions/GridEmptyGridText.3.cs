/*
 * Declares a plain string property with no resolvers. The static constructor only creates its
 * shared Instance.
 */
using Artech.Common;
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class GridEmptyGridText : Property<string>
    {
        static GridEmptyGridText()
        {
            Instance = new GridEmptyGridText();
        }
    }
}
