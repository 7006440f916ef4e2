namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	public partial class LayoutDefinitionRootNode
	{
	}
}
