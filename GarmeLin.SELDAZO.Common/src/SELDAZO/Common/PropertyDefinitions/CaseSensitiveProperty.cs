/*
 * Exposes one shared instance of the inherited case-sensitive property, created by the static
 * constructor when the type is first used.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
	{
		private static CaseSensitiveProperty instance;

		static CaseSensitiveProperty()
		{
			CaseSensitiveProperty.instance = new CaseSensitiveProperty();
		}

		/// <summary>
		/// Returns that object on every read.
		/// </summary>
		public static CaseSensitiveProperty Instance
		{
			get
			{
				return CaseSensitiveProperty.instance;
			}
		}
	}
}
