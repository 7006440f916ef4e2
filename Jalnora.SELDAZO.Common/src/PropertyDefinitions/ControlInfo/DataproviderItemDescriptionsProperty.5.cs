/*
 * Declares an abstract property whose value is a string. It adds only a static constructor that
 * assigns "DataProviderItemDescriptions" to PropertyName.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Components.TypeConverter;
using Artech.Common.Framework.IO;
using Jalnora.SELDAZO.Common.Properties.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.ComponentPackage;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataProviderItemDescriptionsProperty : Property<string>
	{
		/// <summary>
		/// This runs once per type, before the first instance or static member of this class is
		/// used.
		/// </summary>
		static DataProviderItemDescriptionsProperty()
		{
			PropertyName = "DataProviderItemDescriptions";
		}
    }
}
