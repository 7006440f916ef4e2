/*
 * Defines a property holding a RuntimeColumnReorderValue, exposed through one shared instance that
 * is created by its static constructor.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using GxControls = Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class AllowRuntimeColumnReorderSettingsProperty : Property<RuntimeColumnReorderValue>
	{
		/// <summary>
		/// Runs once, before the type is first used, so Instance is set before any caller can read
		/// it.
		/// </summary>
		static AllowRuntimeColumnReorderSettingsProperty()
		{
			Instance = new AllowRuntimeColumnReorderSettingsProperty();
		}


	}
}
