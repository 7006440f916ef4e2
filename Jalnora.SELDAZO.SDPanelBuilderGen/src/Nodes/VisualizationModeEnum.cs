/*
 * Three visualization modes, whose Description texts give spaced display wording.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum VisualizationModeEnum
	{
		[Description("Native")]
		Native,
		[Description("Fixed position")]
		FixedPosition,
		[Description("On demand")]
		OnDemand
	}
}
