/*
 * Holds the suggest-max-items control property as a singleton created at static initialization.
 * Instance returns that object every time, and the limit's definition is inherited from the base.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class SuggestMaxItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestMaxItemsProperty
    {
		#region Singleton

		private static SuggestMaxItemsProperty instance = new SuggestMaxItemsProperty();

		public static SuggestMaxItemsProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
