/*
 * Provides one shared case-sensitive control property instance, built at static initialization.
 * This subclass contributes only the Instance accessor; definition and behavior come from the base
 * class.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
    {
		#region Singleton

		private static CaseSensitiveProperty instance = new CaseSensitiveProperty();

		public static CaseSensitiveProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
