/*
 * Declares an abstract property whose value is a ToggleStyle. Its static constructor sets
 * PropertyName to "ToggleStyle".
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
	public abstract class ToggleStyleProperty : Property<ToggleStyle>
	{
		/// <summary>
		/// This runs once, before the first instance or static member of this class is used.
		/// </summary>
		static ToggleStyleProperty()
		{
			PropertyName = "ToggleStyle";
		}
    }
}
