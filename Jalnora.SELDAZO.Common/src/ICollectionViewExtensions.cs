/*
 * Turns a collection view's content view options into web layout pieces: a toolbar with one toggle
 * image per view, a container holding each view other than the main one, and event code that shows
 * the chosen view and hides the rest. The toolbar and the events are linked through view codes: a
 * view with code X gets the image control ContentViewToggle_X and the event ToggleContentView_X.
 * With a single view option, the builders return null or emit nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common
{
	public static class ICollectionViewExtensions
	{
		/// <summary>
		/// True only for two or more view options, because Skip(1) drops the first one.
		/// </summary>
		public static bool HasAlternateContentViews (this ICollectionView collectionView)
		{
			return collectionView.GetAvailableContentViewOptions().Skip(1).Any();
		}


		/// <summary>
		/// Every option gets a toggle image, the first one included. If any option has no button
		/// image, an ApplicationException stops the build and no toolbar text is returned.
		/// </summary>
		public static string GenerateViewSwitchToolbarHtml (this ICollectionView collectionView)
		{
			if (collectionView.HasAlternateContentViews())
			{
				var sb = new System.Text.StringBuilder();

				sb.Append(WebLayoutHelper.BeginSection(collectionView.GetViewSwitchToolbarControlName(), null));
				foreach (var secondaryView in collectionView.GetAvailableContentViewOptions())
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					if (secondaryView.GetButtonImage() == null)
					{
						throw new System.ApplicationException(string.Format(Messages.CannotFindIconForViewExceptionMessage, secondaryView.GetCode()));
					}
					// eventGX holds the event name in single quotes. For example, code Grid gives
					// 'ToggleContentView_Grid', which is the name AlternateGridViewsEvents gives
					// that view's event.
					sb.Append(WebLayoutHelper.Image(GetContentViewToggleControlName(secondaryView), "LanviRaImage_GridViewAction", secondaryView.GetButtonImage().Key.ToString(), new Dictionary<string, object>() { { "eventGX", "'" + GetContentViewToggleEventName(secondaryView) + "'" } }));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
				sb.Append(WebLayoutHelper.EndSection());
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Lazy, so it reads the options again on each enumeration. It compares views by reference
		/// equality, since the operands are interfaces.
		/// </summary>
		public static IEnumerable<IGridElementContent> GetSecondaryGridElementContentNodes(ICollectionView grid, IGridElementContent mainView)
		{
			return grid.GetAvailableContentViewOptions().Where(v => v != mainView);
		}

		/// <summary>
		/// Returns null when there is no secondary view. Each view's form sits in its own container
		/// section inside one outer section, which gives the single root element that LoadXml
		/// needs. LoadXml throws if the combined text is not well-formed XML. ImportNode
		/// deep-copies the root into xmlDocumentForm, and the caller still has to append it.
		/// </summary>
		public static System.Xml.XmlNode GetCollectionViewContentsAbstractWebForm(this ICollectionView grid, IGridElementContent mainView, System.Xml.XmlDocument xmlDocumentForm)
		{
			if (GetSecondaryGridElementContentNodes(grid, mainView).Any())
			{
				var sb = new System.Text.StringBuilder();

				sb.Append(WebLayoutHelper.BeginSection(grid.GetContentsContainerControlName(), null));

				foreach (IGridElementContent view in GetSecondaryGridElementContentNodes(grid, mainView))
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.BeginSection(view.GetContainerControlName(), ""));
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(view.GetAbstractWebForm());
					sb.Append(WebLayoutHelper.EndSectionItem());
					sb.Append(WebLayoutHelper.EndSection());
					sb.Append(WebLayoutHelper.EndSectionItem());
				}

				sb.Append(WebLayoutHelper.EndSection());

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(sb.ToString());
				return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
			}
			return null;
		}

		/// <summary>
		/// Emits one Event block per view, and none when there is only one view.
		/// </summary>
		public static void AlternateGridViewsEvents(ICollectionView collectionView, string viewSelectorVariableName, System.Text.StringBuilder sb)
		{
			var gridContents = collectionView.GetAvailableContentViewOptions();
			if (gridContents.Skip(1).IsEmpty())
				return;

			foreach (var gridContent in gridContents)
			{
				sb.AppendLine();
				sb.AppendLine("Event '" + GetContentViewToggleEventName(gridContent) + "'");

				AddSwitchGridViewCode(gridContent, viewSelectorVariableName, gridContents, sb);

				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// Sets the selector variable first, then the visibility, then the view's own active code.
		/// All of it sits inside If...EndIf when the view has security.
		/// </summary>
		public static void AddSwitchGridViewCode(IGridElementContent gridView, string viewSelectorVariableName, IEnumerable<IGridElementContent> gridViews, System.Text.StringBuilder sb)
		{
			if (gridView.HasSecurity)
				sb.AppendLine("If " + gridView.GetOnActiveViewSecurityCondition());

			sb.AppendLine("&" + viewSelectorVariableName + " = !\"" + gridView.GetCode() + "\"");
			AppendToggleViewShowComponent(gridView.GetCode(), gridViews, sb);
			gridView.AppendOnActiveViewCode(sb);

			if (gridView.HasSecurity)
				sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Matches views by code. For views A and B with A chosen, A's container and related
		/// controls are shown and ContentViewToggle_A is disabled. B's container and related
		/// controls are hidden and ContentViewToggle_B is enabled.
		/// </summary>
		private static void AppendToggleViewShowComponent(string codeGridElementComponent, IEnumerable<IGridElementContent> gridViews, System.Text.StringBuilder sb)
		{
			if (gridViews.Count() < 2)
				return;

			foreach (var secondaryGridView in gridViews)
			{
				if (secondaryGridView.GetCode() == codeGridElementComponent)
				{
					sb.AppendLine(secondaryGridView.GetContainerControlName() + ".Visible = True");
					sb.AppendLine(GetContentViewToggleControlName(secondaryGridView) + ".Enabled= False");
					AppendHideShowRelatedGridElements(sb, secondaryGridView, false);

				}
				else
				{
					sb.AppendLine(secondaryGridView.GetContainerControlName() + ".Visible = False");
					sb.AppendLine(GetContentViewToggleControlName(secondaryGridView) + ".Enabled = True");
					AppendHideShowRelatedGridElements(sb, secondaryGridView, true);
				}
			}
		}

		private static void AppendHideShowRelatedGridElements(System.Text.StringBuilder sb, IGridElementContent content, bool hide)
		{
			foreach (var control in content.GetControlsRelatedToGridView())
			{
				if (hide)
				{
					sb.AppendLine(control + ".Visible = False");
				}
				else
				{
					sb.AppendLine(control + ".Visible = True");
				}
			}
		}

		private static string GetContentViewToggleEventName(IGridElementContent c)
		{
			return "ToggleContentView_" + c.GetCode();
		}

		private static string GetContentViewToggleControlName(IGridElementContent c)
		{
			return "ContentViewToggle_" + c.GetCode();
		}

	}
}
