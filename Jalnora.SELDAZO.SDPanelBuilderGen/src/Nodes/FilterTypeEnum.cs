/*
 * Separates Standard filters, the zero default, from StringSearch filters.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum FilterTypeEnum
	{
		Standard,
		StringSearch
	}
}
