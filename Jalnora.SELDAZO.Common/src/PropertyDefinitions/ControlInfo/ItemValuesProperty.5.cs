/*
 * Abstract property whose value is a BasedOnReference for item values; the static constructor
 * names it "ItemValues".
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design.Resources;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemValuesProperty : Property<BasedOnReference>
    {
		static ItemValuesProperty()
		{
			PropertyName = "ItemValues";
		}
	}
}
