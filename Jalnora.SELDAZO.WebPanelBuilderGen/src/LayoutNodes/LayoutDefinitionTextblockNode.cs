/*
 * Defines a layout-definition node that stands for a single textblock control named after the
 * node. Its two XPath properties locate that control either in the layout content container or in
 * HTML forms. AppendUnusedControlsAbtractLayoutContent uses them to append a table cell holding
 * the textblock only when neither search finds it. The node is never optional.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[ControlDef("Textblock", ControlType_Enum.Text, ControlVisibilityType_Enum.Static, @"Textblock_{InternalName}", true)]
	[NodeDefinition(NodeNames.LayoutDefinitionTextblockNode, false, "Textblock",
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		Description = "Textblock")]
	public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode
	{
		public LayoutDefinitionTextblockNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get { return base.InternalName; }
		}

		public string TextblockXpathSearchExpression
		{
			get
			{
				// Matches any descendant textblock of the layout content whose controlName equals
				// this node's control name for the Textblock id.
				return string.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId(ControlsId.Textblock));
			}
		}
		
		public string TextblockHTMLXpathSearchExpression
		{
			get
			{
				// HTML forms identify the same control through the id attribute of a gxTextBlock
				// element instead.
				return string.Format(".//gxTextBlock[@id=\"{0}\"]", GetControlNameFromId(ControlsId.Textblock));
			}
		}
		
		public bool Optional
		{
			get
			{
				return false;
			}
		}
		
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(ControlsId.Textblock), null, InternalName));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		
		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// A null container counts as not found, so the textblock is appended; with a
			// container, a match in the container or in any HTML form suppresses it, and an empty
			// htmlForms list leaves only the container search.
			return contentContainer != null && (contentContainer.SelectSingleNode(this.TextblockXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(this.TextblockHTMLXpathSearchExpression) != null));
		}
		
		public override int GetHelpPageId()
		{
			return 20795;
		}

		public static class ControlsId
		{
			public const string Textblock = "Textblock";
		}
	}
}
