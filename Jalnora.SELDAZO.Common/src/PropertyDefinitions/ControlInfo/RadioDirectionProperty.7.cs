/*
 * Holds the radio direction property as one shared instance that is created once and reached
 * through Instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Options;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Options;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class RadioDirectionProperty : LanviRa.Utils.Property<RadioDirection_Enum>
	{
		private static RadioDirectionProperty s_instance;

		public static RadioDirectionProperty Instance { get { return s_instance; } }
		/// <summary>
		/// The static constructor runs before Instance is first read, so Instance never returns
		/// null and gives the same object on every call.
		/// </summary>
		static RadioDirectionProperty() { s_instance = new RadioDirectionProperty(); }
    }
}
