/*
 * Builds the form markup and event code for a card component. The markup is a responsive outer
 * table, then an optional title row with an icon and a collapse image, then a body cell that is
 * left open. AppendAbstractWebFormStart opens that body cell, the caller fills it, and
 * AppendAbstractWebFormEnd closes it. When ShouldGenerateCollapsibleSection holds, the helper also
 * emits initialization code, a toggle subroutine and a title-click event that calls that
 * subroutine. All three switch the same things: the attributes table's visibility, the collapse
 * image and the container class.
 */
#region References

using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;


#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Helpers
{
	public static class CardComponentGeneratorHelper
	{
		/// <summary>
		/// Collapse code is produced only when the card has a non-empty title, Collapsible is set
		/// and the form's root WebFormNode uses the UniversalResponsive generator. Both arguments
		/// arrive as object and are cast to ICardComponent and FormDesignerPart.
		/// </summary>
		internal static bool ShouldGenerateCollapsibleSection(object cardComponent, object formDesignerPart)
		{
			ICardComponent component = (ICardComponent)cardComponent;
			return !string.IsNullOrEmpty(component.Title) && component.Collapsible && (((FormDesignerPart)formDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.UniversalResponsive;
		}

		public static void AppendAbstractWebFormStart(StringBuilder sb, ICardComponent cardComponent)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, cardComponent.ControlResponsiveTable_ContainerNode(), cardComponent.GetComponentThemeClass()));
			// With a null or empty Title the whole title row is skipped, so the body row comes
			// straight after the outer table start.
			if (!string.IsNullOrEmpty(cardComponent.Title))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell(cardComponent.ControlTitleCell(), null));
				string titleTableClass = "Table_Basic_Widht100Percent";
				// With an icon the class string becomes "Table_Basic_Widht100Percent
				// LanviRaTable_ComponentTitleWithIcon", and an extra cell ahead of the title holds
				// the icon image.
				if (cardComponent.IconImage != null)
				{
					titleTableClass = titleTableClass + " LanviRaTable_ComponentTitleWithIcon";
				}
				sb.Append(WebLayout.BeginTable(cardComponent.ControlTitleContainerTable(), titleTableClass));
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
				// This checks only Collapsible, not the full ShouldGenerateCollapsibleSection
				// condition. The collapse image always starts as the open image, inside its own
				// right-floated table.
				if (cardComponent.Collapsible)
				{
					sb.Append(WebLayout.BeginTableCell());
					sb.Append(WebLayout.BeginTable(cardComponent.ControlCollapsibleImageContainer(), "LanviRaTable_FloatRight"));
					sb.Append(WebLayout.BeginTableRow());
					sb.Append(WebLayout.BeginTableCell());
					sb.Append(WebLayout.Image(cardComponent.ControlCollapsibleImage(), null, cardComponent.GetCollapsibleOpenImage().EntityKey.ToString()));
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
			// The body row and cell stay open on return, so the caller's content lands inside the
			// card and AppendAbstractWebFormEnd must follow.
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
		}

		/// <summary>
		/// Closes, in reverse order, the body cell, the body row and the outer responsive table
		/// left open by AppendAbstractWebFormStart.
		/// </summary>
		public static void AppendAbstractWebFormEnd(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		public static void AppendInitializationCode(StringBuilder sb, ICardComponent cardComponent, FormDesignerPart formDesignerPart)
		{
			// A card that starts collapsed gets the same three statements as the collapsing branch
			// of the toggle subroutine. That keeps its first render consistent with a later
			// toggle.
			if (ShouldGenerateCollapsibleSection(cardComponent, formDesignerPart) && cardComponent.StartCollapsed)
			{
				sb.AppendLine(cardComponent.ControlAttributesContainerTable() + ".Visible = False");
				sb.AppendLine(cardComponent.ControlCollapsibleImage() + ".FromImage(" + cardComponent.GetCollapsibleCollapsedImage().GetName(formDesignerPart.Model) + ")");
				// The emitted class expression joins the component theme class, a literal space
				// and the collapsed theme class, so both classes apply together.
				sb.AppendLine(string.Concat(new string[] { cardComponent.ControlResponsiveTable_ContainerNode(), ".Class = ThemeClass:", cardComponent.GetComponentThemeClass(), " + !\" \" + ThemeClass:", cardComponent.GetCollapsedContainerThemeClass() }));
			}
		}

		/// <summary>
		/// Returns null rather than empty code when the card is not collapsible.
		/// </summary>
		public static string GenerateToggleSubroutineCode(ICardComponent cardComponent, FormDesignerPart formDesignerPart)
		{
			if (!ShouldGenerateCollapsibleSection(cardComponent, formDesignerPart))
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			// The toggle uses the attributes table's Visible value as its state. If visible, it
			// hides the table, shows the collapsed image and adds the collapsed class; otherwise
			// it reverses all three.
			sb.AppendLine("If " + cardComponent.ControlAttributesContainerTable() + ".Visible");
			sb.AppendLine(cardComponent.ControlAttributesContainerTable() + ".Visible = False");
			sb.AppendLine(cardComponent.ControlCollapsibleImage() + ".FromImage(" + cardComponent.GetCollapsibleCollapsedImage().GetName(formDesignerPart.Model) + ")");
			sb.AppendLine(string.Concat(new string[] { cardComponent.ControlResponsiveTable_ContainerNode(), ".Class = ThemeClass:", cardComponent.GetComponentThemeClass(), " + !\" \" + ThemeClass:", cardComponent.GetCollapsedContainerThemeClass() }));
			sb.AppendLine("Else");
			sb.AppendLine(cardComponent.ControlAttributesContainerTable() + ".Visible = True");
			sb.AppendLine(cardComponent.ControlCollapsibleImage() + ".FromImage(" + cardComponent.GetCollapsibleOpenImage().GetName(formDesignerPart.Model) + ")");
			// Expanding sets the class back to the component theme class alone, which drops the
			// collapsed class.
			sb.AppendLine(cardComponent.ControlResponsiveTable_ContainerNode() + ".Class = ThemeClass:" + cardComponent.GetComponentThemeClass());
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		/// <summary>
		/// Returns null under the same condition as GenerateToggleSubroutineCode, so the "Do" call
		/// is emitted only when the subroutine it names is also generated.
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
}
