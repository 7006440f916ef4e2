/*
 * Supplies IBusinessAnalysisQueryItem.ComponentPosition; NewRow is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum ComponentPosition
	{
		NewRow,
		SameRowAsPrevious,
		None,
		NewColumn,
		Bottom,
		Right
	}
}
