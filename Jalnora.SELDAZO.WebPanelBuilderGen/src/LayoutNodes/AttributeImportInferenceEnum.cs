/*
 * Lists the three attribute import inference modes: None, All and Unused.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	public enum AttributeImportInferenceEnum
	{
		None,
		All,
		Unused
	}
}
