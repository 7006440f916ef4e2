/*
 * Exposes a shared, eagerly created instance of the radio-direction property through the static
 * Instance getter.
 */
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class RadioDirectionProperty : Property<RadioDirection_Enum>
	{
		private static readonly RadioDirectionProperty instance = new RadioDirectionProperty();

		public static RadioDirectionProperty Instance
		{
			get { return instance; }
		}

	}
}
