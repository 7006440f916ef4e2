/*
 * Distinguishes two action kinds: Button, which is zero, and Image.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	public enum ActionTypeEnum
	{
		Button,
		Image
	}
}
