/*
 * Keeps one shared instance of the inherited input type property, assigned once by the static
 * constructor.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
	{
		private static InputTypeProperty instance;

		static InputTypeProperty()
		{
			InputTypeProperty.instance = new InputTypeProperty();
		}

		/// <summary>
		/// Every read returns that one object.
		/// </summary>
		public static InputTypeProperty Instance
		{
			get
			{
				return InputTypeProperty.instance;
			}
		}
	}
}
