/*
 * Builds the markup and generated event code that let a grid switch among its content views: the
 * standard grid, a layout view and a business analysis view. GetAvailableContentViewOptions fixes
 * which views exist and in what order, and the other methods build on it. The toolbar renders one
 * image per view that raises an event named from the view's code, and AlternateGridViewsEvents
 * emits a matching event block per view that sets the selector variable and toggles container
 * visibility. Secondary view markup is built as a string, parsed as XML and imported into the
 * caller's form document. Name helpers join fixed prefixes to a grid or view name so that markup
 * and code point at the same controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common
{
	public class Grid
	{
		/// <summary>
		/// Holds the grid passed to the constructor; the static members take their grid as an
		/// argument instead.
		/// </summary>
		private readonly IGrid m_grid;

		public const string SettingsControlContainerId = "GridSettings_GlobalTable";
		public const string PagingControlContainerId = "PaginationBar_PagingContainerTable";
		public const string GenericSearchFieldLayoutControl = "LanviRaGenericSearchField";

		public const string GenericSearchFieldVariableId = "LanviRaGenericSearchField";
		public const string GenericSearchFieldVariableNamePrefix = "GenericFilter";

		public const string ViewSelectorVariableId = "SelectedContentView";

		public Grid(IGrid grid)
		{
			m_grid = grid;
		}

		public static bool HasAlternateContentViews(IGrid grid)
		{
			// At least two of the three views must be present; a grid with only a standard view
			// gives false, so no toolbar, switch events or initial selection are produced for it.
			return GetAvailableContentViewOptions(grid).Count > 1;
		}

		public static string GenerateViewSwitchToolbarHtml(IGrid grid)
		{
			// Returns null when there is nothing to switch to. Each image gets the quoted event
			// name as its eventGX argument, e.g. a view coded Cards raises
			// 'ToggleContentView_Cards', which AlternateGridViewsEvents defines.
			if (HasAlternateContentViews(grid))
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginSection(GetViewSwitchToolbarControlName(grid.ControlName), null));

				foreach (IGridElementContent c in GetAvailableContentViewOptions(grid))
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());

					Dictionary<string, object> eventArguments = new Dictionary<string, object>();
					eventArguments["eventGX"] = "'" + GetContentViewToggleEventName(c) + "'";
					
					// A view without a button image stops generation with an exception naming the
					// view code, instead of emitting an image with no icon.
					if (c.GetButtonImage() == null)
						throw new ApplicationException(string.Format(Messages.CannotFindIconForViewExceptionMessage, c.GetCode()));
					
					sb.Append(WebLayoutHelper.Image(GetContentViewToggleControlName(c), "LanviRaImage_GridViewAction",
						c.GetButtonImage().Key.ToString(), eventArguments));

					sb.Append(WebLayoutHelper.EndSectionItem());
				}
				sb.Append(WebLayoutHelper.EndSection());
				return sb.ToString();
			}

			return null;
		}

		public static XmlNode AbstractBusinessAnalysisViewContent(IGrid grid, XmlDocument xmlDocumentForm)
		{
			StringBuilder sb;
			// The layout view is rendered whenever the container is, as the view options, toolbar
			// and switch events name it with or without a field list.
			if (grid.BusinessAnalysisView != null || (grid.StandardGridContent != null && grid.LayoutContent != null))
			{
				sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginSection(grid.ControlName + "SecondaryViewsContainer", null));

				// Business analysis view visualiser
				if (grid.BusinessAnalysisView != null)
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(GetBusinessAnalysisViewHtml(grid.BusinessAnalysisView));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}

				// Layout content control
				if (grid.LayoutContent != null)
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(GetLayoutViewHtml(grid.LayoutContent));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}

				sb.Append(WebLayoutHelper.EndSection());
				// The joined markup must be well-formed XML with the outer section as its single
				// root, or LoadXml throws.
				var xmlFragment = new XmlDocument();
				xmlFragment.LoadXml(sb.ToString());
				// The deep import gives a node owned by the form document so that the caller can
				// insert it there; this method does not insert it.
				return xmlDocumentForm.ImportNode(xmlFragment.DocumentElement, true);
			}

			return null;
		}

		private static string GetBusinessAnalysisViewHtml(object businessAnalysisView)
		{
			StringBuilder sb = new StringBuilder();
			// The argument is cast to both IGridElementContent and IBusinessAnalysisView, so it
			// must implement both; the table takes the view's container name, which the switch
			// code shows and hides.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ((IGridElementContent)businessAnalysisView).GetContainerControlName(), ""));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.WebComponent(((IBusinessAnalysisView)businessAnalysisView).WebComponentControlName, ""));

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}

		private static string GetLayoutViewHtml(object layoutContent)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ((IGridElementContent)layoutContent).GetContainerControlName(), ""));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Unlike the business analysis view, this component name is fixed whatever the layout
			// content is.
			sb.Append(WebLayoutHelper.WebComponent("LayoutContentComponent", ""));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}

		/// <summary>
		/// Initializes variables and controls visibility state
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="viewSelectorVariableName">Name of GX variable representing the current view</param>
		/// <param name="sb"></param>
		public static void AppendInitializeCurrentContentView(IGrid grid, string viewSelectorVariableName, StringBuilder sb)
		{
			if (HasAlternateContentViews(grid))
			{
				// The standard view is the initial selection when present; the layout container
				// starts hidden with its toggle enabled. This method neither selects nor hides the
				// business analysis view.
				if (grid.StandardGridContent != null)
				{
					sb.AppendLine("&" + viewSelectorVariableName +
					              " = !\"" + grid.StandardGridContent.GetCode() + "\"");
					if (grid.LayoutContent != null)
					{
						sb.AppendLine(grid.LayoutContent.GetContainerControlName() + ".Visible = False");
						sb.AppendLine(GetContentViewToggleControlName(grid.LayoutContent) + ".Enabled = True");
					}
				}
				else if (grid.LayoutContent != null)
				{
					// Without a standard view the layout view starts selected; this branch runs
					// only when the business analysis view also exists, since two views are
					// required.
					sb.AppendLine("&" + viewSelectorVariableName +
					              " = !\"" + grid.LayoutContent.GetCode() + "\"");
				}
			}
		}

		/// <summary>
		/// Define events for alternate views switching
		/// </summary>
		public static void AlternateGridViewsEvents(IGrid grid, string viewSelectorVariableName, StringBuilder sb)
		{
			var gridViews = GetAvailableContentViewOptions(grid);
			// Uses the same two-view threshold as HasAlternateContentViews, so the events exist
			// exactly when the toolbar that raises them does.
			if (gridViews.Count >= 2)
			{
				foreach (IGridElementContent gridView in gridViews)
				{
					sb.AppendLine();
					sb.AppendLine("Event '" + GetContentViewToggleEventName(gridView) + "'");
					AddSwitchGridViewCode(gridView, viewSelectorVariableName, gridViews, sb);
					sb.AppendLine("EndEvent");
				}
			}
		}

		public static void AddSwitchGridViewCode(IGridElementContent gridView, string viewSelectorVariableName, IEnumerable<IGridElementContent> gridViews, StringBuilder sb)
        {
			// A secured view wraps the selector assignment, visibility changes and its own code in
			// its active-view condition, so when the condition fails nothing changes.
			if (gridView.HasSecurity)
				sb.AppendLine("If " + gridView.GetOnActiveViewSecurityCondition());

			sb.AppendLine("&" + viewSelectorVariableName + " = !\"" + gridView.GetCode() + "\"");

			AppendToggleViewShowComponent(gridView.GetCode(), gridViews, sb);

			// The view's own activation code runs after the visibility changes.
			gridView.AppendOnActiveViewCode(sb);

			if (gridView.HasSecurity)
				sb.AppendLine("EndIf");
        }

		/// <summary>
		/// Append the Code to make visible only the component for the chosen code
		/// </summary>
		/// <param name="codeGridElementComponent">Code of the component</param>
		/// <param name="gridViews">List of available elements in the Grid</param>
		/// <param name="sb"></param>	
		private static void AppendToggleViewShowComponent(object codeGridElementComponent, IEnumerable<IGridElementContent> gridViews, object sb)
		{
			// With fewer than two views no visibility code is written.
			if (gridViews.Count() < 2)
				return;
			foreach (IGridElementContent c in gridViews)
			{
				// Codes are compared by string value. With views Grid and Cards and code Cards:
				// Grid's container is hidden and its toggle enabled, while Cards is shown and
				// ContentViewToggle_Cards is disabled, so the active view's button cannot be
				// clicked again.
				if (c.GetCode() == (string)codeGridElementComponent)
				{
					((StringBuilder)sb).AppendLine(c.GetContainerControlName() + ".Visible = True");
					((StringBuilder)sb).AppendLine(GetContentViewToggleControlName(c) + ".Enabled= False");
					AppendHideShowRelatedGridElements((StringBuilder)sb, c, false);
				}
				else
				{
					((StringBuilder)sb).AppendLine(c.GetContainerControlName() + ".Visible = False");
					((StringBuilder)sb).AppendLine(GetContentViewToggleControlName(c) + ".Enabled = True");
					AppendHideShowRelatedGridElements((StringBuilder)sb, c, true);
				}
			}
		}

		private static void AppendHideShowRelatedGridElements(object sb, object content, bool hide)
		{
			// Each control a view lists follows that view's visibility, shown with it and hidden
			// with it.
			foreach (string controlName in ((IGridElementContent)content).GetControlsRelatedToGridView())
			{
				if (hide)
					((StringBuilder)sb).AppendLine(controlName + ".Visible = False");
				else
					((StringBuilder)sb).AppendLine(controlName + ".Visible = True");
			}
		}

		// Names

		public static string SettingsControlContainerName(string gridName)
		{
			// Example: grid Orders gives GridSettings_GlobalTable_Orders.
			return SettingsControlContainerId + "_" + gridName;
		}

		public static string PagingControlContainerName(string gridName)
		{
			return PagingControlContainerId + "_" + gridName;
		}

		public static string ViewSelectorVariableName(string name)
		{
			// Example: Orders gives SelectedContentView_Orders, the variable the switch events
			// assign view codes to.
			return ViewSelectorVariableId + "_" + name;
		}

		public static string GenericSearchFieldVariableName()
		{
			return GenericSearchFieldVariableId;
		}

		public static string GetViewSwitchToolbarControlName(string name)
		{
			// Example: Orders gives Orders_ViewSwitchToolbar, the section that
			// GenerateViewSwitchToolbarHtml opens.
			return name + "_ViewSwitchToolbar";
		}

		/// <summary>
		/// The toolbar image and the event block both rebuild this name from the view code, so they
		/// match only while the code stays the same.
		/// </summary>
		private static string GetContentViewToggleEventName(object c)
		{
			return "ToggleContentView_" + ((IGridElementContent)c).GetCode();
		}

		private static string GetContentViewToggleControlName(object c)
		{
			return "ContentViewToggle" + "_" + ((IGridElementContent)c).GetCode();
		}

		public static List<IGridElementContent> GetAvailableContentViewOptions(IGrid grid)
		{
			// A new list is built on each call in the fixed order standard, layout, business
			// analysis; this order sets the order of the toolbar images and of the event blocks.
			var gridViews = new List<IGridElementContent>();
			if (grid.StandardGridContent != null)
				gridViews.Add(grid.StandardGridContent);
			if (grid.LayoutContent != null)
				gridViews.Add(grid.LayoutContent);
			if (grid.BusinessAnalysisView != null)
				gridViews.Add(grid.BusinessAnalysisView);

			return gridViews;
		}
	}
}
