/*
 * Exposes sign-on and sign-off texts, fetched by key through StringUtil.GetMsg on each read.
 */
namespace Jalnora.SELDAZO.Common.UI
{
	public static class WWMetadata
	{
		public static string K2W_SignOn { get { return StringUtil.GetMsg("K2W_Signon"); } }
		public static string K2W_SignOff { get { return StringUtil.GetMsg("K2W_SignOff"); } }
    }
}
