/*
 * Enumerates three attribute import inference options: None, All and Unused.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	public enum AttributeImportInferenceEnum
	{
		None,
		All,
		Unused
	}
}
