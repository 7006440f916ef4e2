/*
 * Holds one shared instance of the inherited control type property, created once by the static
 * constructor.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
	{
		private static ControlTypeProperty instance;

		static ControlTypeProperty()
		{
			ControlTypeProperty.instance = new ControlTypeProperty();
		}

		/// <summary>
		/// Each read returns that same object.
		/// </summary>
		public static ControlTypeProperty Instance
		{
			get
			{
				return ControlTypeProperty.instance;
			}
		}
	}
}
