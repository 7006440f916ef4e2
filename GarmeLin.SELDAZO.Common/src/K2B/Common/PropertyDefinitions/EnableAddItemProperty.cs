/*
 * Gives the enable-add-item control property one shared instance, built at static initialization.
 * Behavior is inherited unchanged; this class adds only the Instance accessor returning that
 * object.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class EnableAddItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemProperty
    {
		#region Singleton

		private static EnableAddItemProperty instance = new EnableAddItemProperty();

		public static EnableAddItemProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
