namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WizardMainNode
    {
    }
}
