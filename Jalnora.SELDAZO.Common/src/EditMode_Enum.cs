/*
 * Lists three edit modes; Standard is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum EditMode_Enum
	{
		Standard,
		MasterDetail,
		PopUp
	}
}
