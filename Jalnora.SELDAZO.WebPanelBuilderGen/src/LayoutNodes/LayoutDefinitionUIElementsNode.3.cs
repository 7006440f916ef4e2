/*
 * A designer node labelled "Components" that hides its internal name; apart from its attributes,
 * it only supplies its help page id.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Components", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class LayoutDefinitionUIElementsNode : BaseDesignerNode
	{
		public override int GetHelpPageId()
		{
			return 20788;
		}
	}
}
