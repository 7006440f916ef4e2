/*
 * Generates web form markup and event code for card components, and picks label theme classes for
 * designer nodes. AppendAbstractWebFormStart opens a responsive table, writes an optional title
 * row, and leaves an attributes row and cell open for the caller's content.
 * AppendAbstractWebFormEnd then closes that cell, row and table. The initialization, toggle and
 * title-click generators emit code only when ShouldGenerateCollapsibleSection holds. They share
 * the same control names and images, so the generated events match the rendered markup.
 */
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class Helpers
	{
		public static class CardComponentGeneratorHelper
		{
			/// <summary>
			/// All three conditions must hold: a non-empty title, the Collapsible flag, and a form
			/// root whose WebFormGenerator is 0.
			/// </summary>
			internal static bool ShouldGenerateCollapsibleSection(ICardComponent cardComponent, FormDesignerPart formDesignerPart)
			{
				return !string.IsNullOrEmpty(cardComponent.Title)
					&& cardComponent.Collapsible && 
					(formDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0;
			}

			public static void AppendAbstractWebFormStart(StringBuilder sb, ICardComponent cardComponent)
			{
				// This table stays open until AppendAbstractWebFormEnd closes it.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, cardComponent.ControlResponsiveTable_ContainerNode(), cardComponent.GetComponentThemeClass()));

				if (!string.IsNullOrEmpty(cardComponent.Title))
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell(cardComponent.ControlTitleCell(), null));

					// A card with an icon gets both classes separated by a space,
					// "Table_Basic_Widht100Percent LanviRaTable_ComponentTitleWithIcon".
					string tableWidthClass = "Table_Basic_Widht100Percent";
					if (cardComponent.IconImage != null)
					{
						tableWidthClass += " LanviRaTable_ComponentTitleWithIcon";
					}

					// Table to show Icon and Title
					sb.Append(WebLayout.BeginTable(cardComponent.ControlTitleContainerTable(), tableWidthClass));
					sb.Append(WebLayout.BeginTableRow());

					if (cardComponent.IconImage != null)
					{
						sb.Append(WebLayout.BeginTableCell());
						sb.Append(WebLayout.Image(cardComponent.ControlIcon(), cardComponent.GetIconThemeClass(), cardComponent.IconImage.EntityKey.ToString()));
						sb.Append(WebLayout.EndTableCell());
					}

					sb.Append(WebLayout.BeginTableCell());
					sb.Append(WebLayoutHelper.TextBlock(cardComponent.ControlTitleTextBlock(), "TextBlock_Subtitle", cardComponent.Title));
					sb.Append(WebLayout.EndTableCell());

					// The collapse image is rendered whenever Collapsible is set, even when no
					// toggle code is generated. It always starts with the open image, and
					// AppendInitializationCode swaps it for cards that start collapsed.
					if (cardComponent.Collapsible)
					{
						// Collapsible Icon
						sb.Append(WebLayout.BeginTableCell());
						sb.Append(WebLayout.BeginTable(cardComponent.ControlCollapsibleImageContainer(), "LanviRaTable_FloatRight"));
						sb.Append(WebLayout.BeginTableRow());
						sb.Append(WebLayout.BeginTableCell());
						sb.Append(WebLayout.Image(cardComponent.ControlCollapsibleImage(), "K2BT_CollapseCardImage", cardComponent.GetCollapsibleOpenImage().EntityKey.ToString()));
						sb.Append(WebLayout.EndTableCell());
						sb.Append(WebLayout.EndTableRow());
						sb.Append(WebLayout.EndTable());
						sb.Append(WebLayout.EndTableCell());
					}

					sb.Append(WebLayout.EndTableRow());
					sb.Append(WebLayout.EndTable());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}

				// Attributes Container
				sb.Append(WebLayoutHelper.BeginTableRow());
				// This row and cell are left open so the caller can append the card's attributes
				// before calling AppendAbstractWebFormEnd.
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			/// <summary>
			/// Closes, innermost first, the cell, row and table left open by
			/// AppendAbstractWebFormStart, so each Start call needs exactly one matching End call.
			/// </summary>
			public static void AppendAbstractWebFormEnd(StringBuilder sb)
			{
				// Attributes Container
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			/// <summary>
			/// For a collapsible card that starts collapsed, emits the same three statements as the
			/// toggle's hiding branch. The card therefore opens in the state that one toggle from
			/// open would produce. Otherwise nothing is appended.
			/// </summary>
			public static void AppendInitializationCode(StringBuilder sb, ICardComponent cardComponent, FormDesignerPart formDesignerPart)
			{
				if (ShouldGenerateCollapsibleSection(cardComponent, formDesignerPart))
				{
					if (cardComponent.StartCollapsed)
					{
						sb.AppendLine(cardComponent.ControlAttributesContainerTable() + ".Visible = False");
						sb.AppendLine(cardComponent.ControlCollapsibleImage() + ".FromImage(" + cardComponent.GetCollapsibleCollapsedImage().GetName(formDesignerPart.Model) + ")");
						sb.AppendLine(cardComponent.ControlResponsiveTable_ContainerNode() + ".Class = ThemeClass:" + cardComponent.GetComponentThemeClass() + " + !\" \" + ThemeClass:" + cardComponent.GetCollapsedContainerThemeClass());
					}
				}
			}

			/// <summary>
			/// The generated block uses the attributes container's current visibility to choose a
			/// branch. If it is visible, the block hides it, shows the collapsed image and adds the
			/// collapsed theme class after the base class. Otherwise it shows the container,
			/// restores the open image and sets only the base class. Returns null when the section
			/// is not collapsible.
			/// </summary>
			public static string GenerateToggleSubroutineCode(ICardComponent cardComponent, FormDesignerPart formDesignerPart)
			{
				if (ShouldGenerateCollapsibleSection(cardComponent, formDesignerPart))
				{
					StringBuilder sb = new StringBuilder();

					sb.AppendLine("If " + cardComponent.ControlAttributesContainerTable() + ".Visible" );
					sb.AppendLine(cardComponent.ControlAttributesContainerTable() + ".Visible = False");
					sb.AppendLine(cardComponent.ControlCollapsibleImage() + ".FromImage(" + cardComponent.GetCollapsibleCollapsedImage().GetName(formDesignerPart.Model) + ")");
					sb.AppendLine(cardComponent.ControlResponsiveTable_ContainerNode() + ".Class = ThemeClass:" + cardComponent.GetComponentThemeClass() + " + !\" \" + ThemeClass:" + cardComponent.GetCollapsedContainerThemeClass());
					sb.AppendLine("Else");
					sb.AppendLine(cardComponent.ControlAttributesContainerTable() + ".Visible = True");
					sb.AppendLine(cardComponent.ControlCollapsibleImage() + ".FromImage(" + cardComponent.GetCollapsibleOpenImage().GetName(formDesignerPart.Model) + ")");
					sb.AppendLine(cardComponent.ControlResponsiveTable_ContainerNode() + ".Class = ThemeClass:" + cardComponent.GetComponentThemeClass());
					sb.AppendLine("EndIf");

					return sb.ToString();
				}

				return null;
			}

			/// <summary>
			/// Returns a single "Do" line that calls the toggle subroutine, so a title click runs
			/// the GenerateToggleSubroutineCode logic. Returns null under the same condition as
			/// that method.
			/// </summary>
			public static string GenerateTitleClickEvent(ICardComponent cardComponent, FormDesignerPart formDesignerPart)
			{
				if (ShouldGenerateCollapsibleSection(cardComponent, formDesignerPart))
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("Do " + cardComponent.EventToggleSubroutine());
					return sb.ToString();
				}

				return null;
			}
		}

		/// <summary>
		/// Walks from the property bag to its PropertyManager, then to the owning
		/// BaseDesignerNodeAttributes, then to its node. A failed type check at either step gives
		/// null.
		/// </summary>
		public static BaseDesignerNode GetNode(IPropertyBag properties)
		{
			PropertyManager pm = properties as PropertyManager;

			if (pm != null)
			{
				BaseDesignerNodeAttributes bdna = pm.Owner as BaseDesignerNodeAttributes;

				if (bdna != null)
					return bdna.Node;
			}

			return null;
		}

		public static ClassType GetResponsiveLabelClass(BaseDesignerNode node)
		{
			// With generator 0, the label follows the DescriptionsLayout of an AttributesNode
			// ancestor, or a FiltersNode ancestor if there is none. "Top" maps to K2BT_LabelTop
			// and "Left" to K2BT_LabelLeft. Any other value, or no such ancestor, gives Label.
			if ((node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0)
			{
				IDescriptionsLayout layoutNode = node.GetParent<AttributesNode>();
				if (layoutNode == null)
				{
					layoutNode = node.GetParent<FiltersNode>();
				}

				if (layoutNode != null)
				{
					if (layoutNode.DescriptionsLayout == "Top")
					{
						return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelTop");
					}
					else if (layoutNode.DescriptionsLayout == "Left")
					{
						return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelLeft");
					}
				}

				return new ClassType(node.FormDesignerPart.Model, "Label");
			}

			// For other generators, a node's "Top" DescriptionLayout adds "_Block". For example, a
			// filter with Top gives TextBlock_FilterDesc_Block.
			if (node.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(node.FormDesignerPart.Model, "TextBlock_FilterDesc" + (node.DescriptionLayout() == "Top" ? "_Block" : ""));
			}
			else
			{
				AttributesNode attrNode = node.GetParent<AttributesNode>();

				if (attrNode != null)
				{
					// Only attributes whose AttributesNode sits directly under a grid or a
					// multiple selection node use the box title class.
					if (attrNode.Parent is BaseGridNode || attrNode.Parent is MultipleSelectionNode)
					{
						return new ClassType(node.FormDesignerPart.Model, "TextBlock_BoxTitle" + (node.DescriptionLayout() == "Top" ? "_Block" : ""));
					}
				}
			}

			// Reached by every node outside filters that did not match the grid or multiple
			// selection case above.
			return new ClassType(node.FormDesignerPart.Model, "TextBlock_TrnAttDesc" + (node.DescriptionLayout() == "Top" ? "_Block" : ""));
		}
	}
}
