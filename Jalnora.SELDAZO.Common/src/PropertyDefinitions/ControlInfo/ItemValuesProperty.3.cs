/*
 * Declares an abstract property that holds a BasedOnReference value. Its static constructor sets
 * the lookup name to ItemValues before any static member is first used.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;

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
