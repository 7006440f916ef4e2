/*
 * Declares one method that writes to a StringBuilder, given an XML content container node.
 */
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	public interface IDynamicLayoutDefinitionNode
	{
		void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer);
	}
}
