/*
 * Right or Left region choice, with Right as zero, each with Description text.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum Region_Enum
	{
		[Description("Right")]
		Right,
		[Description("Left")]
		Left
	}
}
