/*
 * Adds a fallback textblock for a layout node whose textblock control is missing from the
 * generated layout. AppendUnusedControlsAbtractLayoutContent calls LayoutElementExists, which
 * searches the abstract layout container and then each HTML form using the two XPath properties.
 * Only when neither search finds the control does it append a table cell holding a textblock whose
 * value is the node's internal name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using static Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionTextblock", false, "Textblock", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Textblock")]
	[ControlDef("Textblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Textblock" + "_{InternalName}", true)]
	public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode
	{
		public override string InternalCaption => InternalName;

		public string TextblockXpathSearchExpression => ".//textblock[@controlName=\"" + GetControlNameFromId("Textblock") + "\"]";
		public string TextblockHTMLXpathSearchExpression => ".//gxTextBlock[@id=\"" + GetControlNameFromId("Textblock") + "\"]";

		public bool Optional => false;

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), caption: null, value: InternalName));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// A null container counts as missing, so the fallback is appended without looking at
			// the forms. The forms are searched only when the abstract search fails, and at that
			// point htmlForms must not be null.
			return contentContainer != null && (contentContainer.SelectSingleNode(TextblockXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(TextblockHTMLXpathSearchExpression) != null));
		}

		public override int GetHelpPageId()
		{
			return 20795;
		}
	}
}
