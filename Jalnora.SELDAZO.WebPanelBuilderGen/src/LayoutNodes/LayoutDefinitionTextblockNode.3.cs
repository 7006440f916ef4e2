/*
 * A designer node for a textblock in a web panel layout. When the abstract layout for unused
 * controls is written, it adds a table cell holding a textblock only if its control name is not
 * already used, either by a textblock element in the content container or by a gxTextBlock in any
 * HTML form. Both XPath lookups are built from GetControlNameFromId("Textblock").
 */
using System.Text;
using System.Drawing.Design;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[ControlDef("Textblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Always, "Textblock_{InternalName}", true)]
	[NodeDefinition("Textblock", false, "LanviRa.Resources.Icons, Textblock", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode
	{
		public override string InternalCaption { get { return InternalName; } }

		public string TextblockXpathSearchExpression { get { return ".//textblock[@controlName=\"" + GetControlNameFromId("Textblock") +  "\"]"; } }
		public string TextblockHTMLXpathSearchExpression { get { return ".//gxTextBlock[@id=\"" + GetControlNameFromId("Textblock") + "\"]"; } }
		

		public bool Optional { get { return false; } }

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// The cell is skipped when the element already exists, so a placed textblock is not
			// written twice. A null content container counts as missing, so the cell is then
			// always written.
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				// The control name gives the textblock's id, and InternalName is passed as its
				// caption text.
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), null, InternalName));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
            // The `&&` and `||` stop at the first result that decides the answer. The HTML forms
            // are searched only when the container is non-null and has no match, and htmlForms
            // must then be non-null.
            return 
                contentContainer != null &&
            	(
            		contentContainer.SelectSingleNode(TextblockXpathSearchExpression) != null
            		|| htmlForms.Any(hf => hf.SelectSingleNode(TextblockHTMLXpathSearchExpression) != null)
            	);
		}

		public override int GetHelpPageId()
		{
			return 20795;
		}
	}
}
