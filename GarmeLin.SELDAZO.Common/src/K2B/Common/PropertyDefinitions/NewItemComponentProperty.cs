/*
 * Gives the new-item component control property one shared instance, built during static
 * initialization. Beyond Instance, everything about the property comes from the inherited
 * control-info definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;using Artech.Packages.Patterns.Objects;

using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class NewItemComponentProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentProperty
    {
		#region Singleton

		private static NewItemComponentProperty instance = new NewItemComponentProperty();

		public static NewItemComponentProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
