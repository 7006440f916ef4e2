/*
 * Two visibility choices; Always is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum GridActionsVisibility
	{
		Always,
		OnRowHover
	}
}
