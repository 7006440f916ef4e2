/*
 * Declares an empty abstract base for properties whose value is a RuntimeColumnReorderValue,
 * adding nothing beyond Property<RuntimeColumnReorderValue>.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using GxControls = Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.UI.Framework.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class AllowRuntimeColumnReorderProperty : Property<RuntimeColumnReorderValue>
	{

	}
}
