/*
 * Provides the item values control property as a single object built when the type initializes.
 * Nothing is overridden; Instance simply returns that shared object.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class ItemValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValuesProperty
    {
		#region Singleton

		private static ItemValuesProperty instance = new ItemValuesProperty();

		public static ItemValuesProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
