/*
 * Lists the edit modes with explicit values 0 to 2: standard, pop-up and two-pane.
 */
namespace SELDAZO.Packages.SELDAZOCommonProperties
{
	public enum EditMode_Enum
	{
		Standard = 0,
		PopUp = 1,
		TwoPane = 2
	}
}
