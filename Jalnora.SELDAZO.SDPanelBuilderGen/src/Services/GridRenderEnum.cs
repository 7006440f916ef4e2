/*
 * Three grid rendering choices, Grid, FreeStyleGrid and DynamicLayout, with Grid as zero.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Services
{
	public enum GridRenderEnum
	{
		Grid,
		FreeStyleGrid,
		DynamicLayout
	}
}
