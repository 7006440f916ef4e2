/*
 * Defines a radio direction property and exposes one shared instance, created once when the class
 * is initialized.
 */
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class RadioDirectionProperty : Property<RadioDirection_Enum>
	{
		public static RadioDirectionProperty Instance
		{
			get;
		} = new RadioDirectionProperty();
	}
}
