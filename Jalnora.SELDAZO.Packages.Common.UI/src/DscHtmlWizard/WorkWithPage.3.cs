/*
 * Drives the "Work with" step of an HTML wizard. The page supplies the choices for its position
 * and visibility selectors, and a nested class receives the browser's change events. Each handler
 * checks the incoming value against its allowed list or enum and writes it into the shared Result
 * only when it differs. Any change rebuilds the preview. Layout sets are numbered from one on the
 * browser side, while the theme indexes them from zero, so every crossing adds or subtracts one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		public override string Description
		{
			get { return "Work with"; }
		}

		public override string Html
		{
			get { return this.WorkWithPageHtml.Html; }
		}

		/// <summary>
		/// The zero-based index of the layout set already held in Result is shifted to one-based
		/// and passed straight to SetWebLayoutSet. That call skips the equality and range checks of
		/// LayoutSetChanged, so the preview is always built when the page activates.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			JavascriptMethodsClass.SetWebLayoutSet(Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
			base.OnActivate();
		}

		/// <summary>
		/// The insert, update/delete and export lists all come from the same string class, so they
		/// offer identical choices. Each one stays a separate property because its own handler
		/// validates against it.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
		}
		public IEnumerable<string> UpdateDeletePositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
		}
		public IEnumerable<string> ActionsInGridPositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue)); }
		}
		/// <summary>
		/// Uses the enum's member names so the choices match what Enum.TryParse accepts in
		/// ActionsInGridVisibilityChanged.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility
		{
			get { return Enum.GetNames(typeof(GridActionsVisibility)); }
		}
		public IEnumerable<string> ExportReportPositions
		{
			get { return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); }
		}
		public IEnumerable<string> FilterLabelsPositions
		{
			get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); }
		}
		public IEnumerable<string> OverflowMenuPositions
		{
			get { return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum)); }
		}

		private partial class JavascriptMethods : IJavascriptMethods
		{
			public string JsNamespace
			{
				get { return "ww"; }
			}

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage type throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				get { return (WebPage)this.Page; }
				set
				{
					this.Page = (WorkWithPage)value;
				}
			}

			/// <summary>
			/// Takes a one-based number; for example, 2 loads the theme's set at index 1. The set
			/// is stored in Result before its GridSampleLayout is read. Old sample components are
			/// cleared so they don't mix with the new set's, and the wait HTML shows until
			/// UpdatePreview replaces it.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				var workWithLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				Page.Result.SelectedWebLayoutSet = workWithLayoutSet;
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}
			/// <summary>
			/// Recomputes control enablement and preview actions on every call, then renders.
			/// Export/report positions are enabled when export is on or the global report default
			/// mode is set. Record count needs both a record-count textblock in the layout and the
			/// global page-count setting. Which actions appear depends only on the global
			/// DefaultMode flags.
			/// </summary>
			private void UpdatePreview()
			{
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarmeLin.GarroTix.GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Export.DefaultMode, "Export");
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}
			/// <summary>
			/// Adds or removes the action depending on the flag, so the preview ends in a known
			/// state whatever it held before.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if (test)
				{
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
					return;
				}
				Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			}
			/// <summary>
			/// Turns the description into a one-based number and lets the int overload do the
			/// validation.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}
			public void ShowPanelTitleChanged(bool value)
			{
				if (Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					Page.Result.LayoutItems.showPanelTitle.Value = value;
					UpdatePreview();
				}
			}
			public void InsertPositionChanged(string position)
			{
				// Strings are reference types, so FirstOrDefault returns null when nothing
				// matches. A position outside the allowed list is ignored without any change or
				// re-render.
				if (this.Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.insertPosition.Value != position)
				{
					Page.Result.LayoutItems.insertPosition.Value = position;
					UpdatePreview();
				}
			}
			public void UpdateDeletePositionChanged(string position)
			{
				if (this.Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.updatePosition.Value != position)
				{
					Page.Result.LayoutItems.updatePosition.Value = position;
					UpdatePreview();
				}
			}
			public void ExportReportPositionChanged(string position)
			{
				if (this.Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.exportPosition.Value != position)
				{
					Page.Result.LayoutItems.exportPosition.Value = position;
					UpdatePreview();
				}
			}
			public void ActionsInGridPositionChanged(string position)
			{
				if (this.Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}
				if (Page.Result.LayoutItems.actionsInGridPosition.Value != position)
				{
					Page.Result.LayoutItems.actionsInGridPosition.Value = position;
					UpdatePreview();
				}
			}
			public void ActionsInGridVisibilityChanged(string position)
			{
				GridActionsVisibility enumValue;
				// A string that doesn't parse as a member name or value leaves settings untouched.
				if (!Enum.TryParse<GridActionsVisibility>(position, out enumValue))
				{
					return;
				}
				if (Page.Result.LayoutItems.actionsInGridVisibility.Value != enumValue)
				{
					Page.Result.LayoutItems.actionsInGridVisibility.Value = enumValue;
					UpdatePreview();
				}
			}
			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum enumValue;
				if (!Enum.TryParse<OverflowMenuPositionEnum>(position, out enumValue))
				{
					return;
				}
				if (Page.Result.LayoutItems.overflowPosition.Value != enumValue)
				{
					Page.Result.LayoutItems.overflowPosition.Value = enumValue;
					UpdatePreview();
				}
			}
			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue enumValue;
				if (!Enum.TryParse<DescriptionLayoutValue>(position, out enumValue))
				{
					return;
				}
				if (Page.Result.LayoutItems.filterLabelPosition.Value != enumValue)
				{
					Page.Result.LayoutItems.filterLabelPosition.Value = enumValue;
					UpdatePreview();
				}
			}
			public void DisplayEnabledClicked(bool value)
			{
				// Returning early when nothing changed avoids re-rendering the preview.
				if (Page.Result.LayoutItems.displayActionEnabled.Value == value)
					return;
				Page.Result.LayoutItems.displayActionEnabled.Value = value;
				UpdatePreview();
			}
			public void ExportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.exportEnabled.Value == value)
					return;
				Page.Result.LayoutItems.exportEnabled.Value = value;
				UpdatePreview();
			}
			public void ReportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.reportEnabled.Value == value)
					return;
				Page.Result.LayoutItems.reportEnabled.Value = value;
				UpdatePreview();
			}
			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.columnSelectionEnabled.Value != value)
				{
					Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
					UpdatePreview();
				}
			}
			public void ShowRowsPerPageClicked(bool value)
			{
				// This flag lives on Result itself rather than in LayoutItems like the other
				// options.
				if (Page.Result.ShowRowsPerPage != value)
				{
					Page.Result.ShowRowsPerPage = value;
					UpdatePreview();
				}
			}
			public void ShowPageCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showPageCount.Value == value)
					return;
				Page.Result.LayoutItems.showPageCount.Value = value;
				UpdatePreview();
			}
			public void ShowRecordCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showRecordCount.Value == value)
					return;
				Page.Result.LayoutItems.showRecordCount.Value = value;
				UpdatePreview();
			}
			public void ShowGenericFilterClicked(bool value)
			{
				if (Page.Result.LayoutItems.showGenericFilter.Value == value)
					return;
				Page.Result.LayoutItems.showGenericFilter.Value = value;
				UpdatePreview();
			}
			/// <summary>
			/// Only a number from 1 to ActualWebLayoutSets.Count that differs from the current one
			/// is applied. For example, with 3 sets, 0 and 4 are ignored, 3 loads index 2, and
			/// re-selecting the current set does not reload the preview.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo == CurrentWorkWithNo)
					return;
				if (currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count)
				{
					if (currentWorkWithNo >= 1)
					{
						SetWebLayoutSet(currentWorkWithNo);
						return;
					}
					return;
				}
				return;
			}
		}
	}
}
