/*
 * Holds the control type property as a singleton created during static initialization. Every read
 * of Instance yields the same object, and all property logic stays in the inherited control-info
 * base.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
    {
		#region Singleton

		private static ControlTypeProperty instance = new ControlTypeProperty();

		public static ControlTypeProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
