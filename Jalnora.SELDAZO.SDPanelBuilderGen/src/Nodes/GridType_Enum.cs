/*
 * Lists grid kinds with explicit values zero to four. The fixed numbers survive any reordering,
 * and each member carries Description text that can be read through reflection.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum GridType_Enum
	{
		[Description("Without Base Table (For each infered)")]
		WithoutBaseTableForEachInfered = 0,
		[Description("Without Base Table")]
		WithoutBaseTable = 1,
		[Description("With Base Table")]
		WithBaseTable = 2,
		[Description("Data Provider")]
		DataProviderGrid = 3,
		[Description("SDT")]
		SDTGrid = 4
	}
}
