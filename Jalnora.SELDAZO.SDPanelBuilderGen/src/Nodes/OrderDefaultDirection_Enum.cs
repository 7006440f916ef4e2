/*
 * Two default sort directions, each tagged with matching Description text.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum OrderDefaultDirection_Enum
	{
		[Description("Ascending")]
		Ascending,
		[Description("Descending")]
		Descending
	}
}
