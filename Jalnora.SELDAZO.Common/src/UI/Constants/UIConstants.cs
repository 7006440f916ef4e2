/*
 * Holds string constants naming a stylesheet part type and a components part option.
 */
namespace Jalnora.SELDAZO.Common.UI.Constants
{
	//API Constants

	public static class ADT_PART_TYPE
	{
		public const string STYLESHEET = "StyleSheet";
	}

	public static class ADT_PART_OPTION
	{
		public const string COMPONENTS = "Components";
	}
}
