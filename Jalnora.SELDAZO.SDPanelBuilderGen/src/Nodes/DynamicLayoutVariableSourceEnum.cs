/*
 * Lists three source options, Attribute, Variable and SDT, numbered from zero.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum DynamicLayoutVariableSourceEnum
	{
		Attribute,
		Variable,
		SDT
	}
}
