/*
 * Sort direction choices like the default ones plus a third, Both, each with Description text.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum OrderDirection_Enum
	{
		[Description("Ascending")]
		Ascending,
		[Description("Descending")]
		Descending,
		[Description("Both")]
		Both
	}
}
