/*
 * Defines a named textblock slot in a layout definition. Its InternalName serves as both caption
 * and slot name, and TextblockXpathSearchExpression finds the slot's textblock element by control
 * name. When a content container has no such element, it appends a table cell holding a textblock
 * to the output. TextBlockNode uses this expression and control name to rewrite or map the slot's
 * elements.
 */
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Controls.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Textblock", false, typeof(Icons), "Textblock", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Textblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "Textblock_{InternalName}", true)]
	internal class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}

		public string TextblockXpathSearchExpression
		{
			// The XPath matches textblock elements at any depth below the context node whose
			// controlName attribute equals this node's control name.
			get { return string.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId("Textblock")); }
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container counts as missing, so the cell is still appended; otherwise the
			// cell is written only when no matching textblock is already present.
			if (contentContainer == null || contentContainer.SelectSingleNode(TextblockXpathSearchExpression) == null)
			{
				// The begin and end cell calls must bracket the textblock so each appended
				// fragment is a complete cell.
				sb.Append(SDLayoutHelper.BeginTableCell());

				sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), InternalName));

				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

		public override int GetHelpPageId()
		{
			return 20795;
		}
    }
}
