/*
 * Contract for layout definition nodes that report optionality and append their control to an
 * abstract layout.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	public interface IDynamicLayoutDefinitionNode
	{
		bool Optional
		{
			get;
		}
		
		void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb,XmlNode contentContainer, List<XmlNode> htmlForms);
	}
}
