/*
 * Holds one shared input type control property instance, created at static initialization. The
 * subclass adds only Instance; all definition and resolution logic comes from the inherited class.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
    {
		#region Singleton

		private static InputTypeProperty instance = new InputTypeProperty();

		public static InputTypeProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
