/*
 * Exposes the suggest control property as one shared instance, built when the type initializes.
 * This class adds only Instance; the property's definition is inherited.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
    {
		#region Singleton

		private static SuggestProperty instance = new SuggestProperty();

		public static SuggestProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
