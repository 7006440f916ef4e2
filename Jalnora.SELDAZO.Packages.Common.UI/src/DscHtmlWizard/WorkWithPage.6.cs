/*
 * Drives the "Work with" step of an HTML wizard, where page script calls handlers under the "ww"
 * JavaScript namespace as the user changes layout options. Each handler compares the incoming
 * value with the one held in Page.Result and returns early if it is unchanged, not among the
 * allowed positions, or not parseable. Otherwise it stores the value and rebuilds the preview.
 * OnActivate picks the current web layout set by its one-based number, which resets the preview's
 * sample content before rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using DesignSystemConfiguration = LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		public override string Description
		{
			get
			{
				return "Work with";
			}
		}

		public override string Html => WorkWithPageHtml.Html; 

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get
				{
					return "ww";
				}
			}

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage type throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				get
				{
					return this.Page;
				}
				set
				{
					this.Page = (WorkWithPage)value;
				}
			}

			/// <summary>
			/// workWithNo is one-based and mapped to a zero-based index, so 1 selects set 0.
			/// CurrentWorkWithNo is stored first, so later LayoutSetChanged calls can detect a
			/// repeat. The grid sample for the model replaces the preview placeholder and old
			/// sample components are cleared before the wait HTML and the new render.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;
				DscTheme dscTheme = (DscTheme)Page.Result.DscTheme;
				Page.Result.SelectedWebLayoutSet = dscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);

				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.SetWaitHtml(Page.PreviewFrame);

				UpdatePreview();
			}

			/// <summary>
			/// Control enablement and standard actions are recomputed from global settings on every
			/// render, so each handler only needs to update state and call this. Actions are added
			/// or removed before GetPreviewHtml runs so the generated HTML reflects them.
			/// </summary>
			void UpdatePreview()
			{
				// Export/report positions stay editable when export is enabled locally or when the
				// global report default mode is on.
				Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				// Record count needs both a record-count textblock in the layout and the global
				// page-count setting.
				bool flag = Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount;
				Page.SetEnable("ShowRecordCount", flag);
				Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				this.AddRemoveAction(GarroTixSettings.Instance.StandardActions.Export.DefaultMode, "Export");
				Page.SetHtml(DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// True adds the named action to the layout preview and false removes it, so repeated
			/// renders stay in sync with the settings.
			/// </summary>
			void AddRemoveAction(bool test, string actionName)
			{
				if (test)
				{
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
					return;
				}
				Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			}

			/// <summary>
			/// Converts the description to a one-based number for the int overload, whose range
			/// check discards anything outside 1..count.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				LayoutSetChanged(((DscTheme)Page.Result.DscTheme).GetWebLayoutSetIndex(layoutDescription) + 1);
			}

			/// <summary>
			/// Re-rendering happens only on an actual change, as in every handler below.
			/// </summary>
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
				if (Page.Result.LayoutItems.insertPosition.Value == position)
				{
					return;
				}

				// FirstOrDefault yields null when no allowed position matches, so unknown strings
				// from the page are ignored.
				if (Page.InsertActionPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}

				Page.Result.LayoutItems.insertPosition.Value = position;
				UpdatePreview();
			}

			public void UpdateDeletePositionChanged(string position)
			{
				if (Page.Result.LayoutItems.updatePosition.Value == position)
				{
					return;
				}

				if (Page.UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}

				Page.Result.LayoutItems.updatePosition.Value = position;
				UpdatePreview();
			}


			public void ExportReportPositionChanged(string position)
			{
				if (Page.Result.LayoutItems.exportPosition.Value == position)
				{
					return;
				}

				if (Page.ExportReportPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}

				Page.Result.LayoutItems.exportPosition.Value = position;
				UpdatePreview();
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if (Page.Result.LayoutItems.actionsInGridPosition.Value == position)
				{
					return;
				}

				if (Page.ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
				{
					return;
				}

				Page.Result.LayoutItems.actionsInGridPosition.Value = position;
				UpdatePreview();
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				Jalnora.SELDAZO.Common.GridActionsVisibility val;
				// Values arrive as enum member names; a failed parse or the same value leaves
				// state and preview untouched.
				if (!Enum.TryParse<Jalnora.SELDAZO.Common.GridActionsVisibility>(position, out val) ||
						Page.Result.LayoutItems.actionsInGridVisibility.Value == val)
				{
					return;
				}

				Page.Result.LayoutItems.actionsInGridVisibility.Value = val;
				UpdatePreview();
			}


			public void OverflowMenuPositionChanged(string position)
			{
				OverflowMenuPositionEnum val;
				if (!Enum.TryParse<OverflowMenuPositionEnum>(position, out val) ||
						Page.Result.LayoutItems.overflowPosition.Value == val)
				{
					return;
				}

				Page.Result.LayoutItems.overflowPosition.Value = val;
				UpdatePreview();
			}
			public void FiltersLabelPositionChanged(string position)
			{
				DescriptionLayoutValue val;
				if (!Enum.TryParse<DescriptionLayoutValue>(position, out val) ||
						Page.Result.LayoutItems.filterLabelPosition.Value == val)
				{
					return;
				}

				Page.Result.LayoutItems.filterLabelPosition.Value = val;
				UpdatePreview();
			}

			public void DisplayEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.displayActionEnabled.Value == value)
				{
					return;
				}
				Page.Result.LayoutItems.displayActionEnabled.Value = value;
				UpdatePreview();
			}

			public void ExportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.exportEnabled.Value == value)
				{
					return;
				}

				Page.Result.LayoutItems.exportEnabled.Value = value;
				UpdatePreview();
			}

			public void ReportEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.reportEnabled.Value == value)
				{
					return;
				}
				Page.Result.LayoutItems.reportEnabled.Value = value;
				UpdatePreview();
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if (Page.Result.LayoutItems.columnSelectionEnabled.Value == value)
				{
					return;
				}
				Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
				UpdatePreview();
			}

			/// <summary>
			/// Unlike the other toggles, this flag lives directly on Result rather than in
			/// LayoutItems.
			/// </summary>
			public void ShowRowsPerPageClicked(bool value)
			{
				if (Page.Result.ShowRowsPerPage == value)
				{
					return;
				}

				Page.Result.ShowRowsPerPage = value;
				UpdatePreview();
			}

			public void ShowPageCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showPageCount.Value == value)
				{
					return;
				}

				Page.Result.LayoutItems.showPageCount.Value = value;
				UpdatePreview();
			}

			public void ShowRecordCountClicked(bool value)
			{
				if (Page.Result.LayoutItems.showRecordCount.Value == value)
				{
					return;
				}

				Page.Result.LayoutItems.showRecordCount.Value = value;
				UpdatePreview();
			}

			public void ShowGenericFilterClicked(bool value)
			{
				if (Page.Result.LayoutItems.showGenericFilter.Value == value)
				{
					return;
				}

				Page.Result.LayoutItems.showGenericFilter.Value = value;
				UpdatePreview();
			}


			/// <summary>
			/// Rejects a repeat of the current set and out-of-range numbers; with three actual
			/// sets, 0 and 4 are ignored while 2 switches the set.
			/// </summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				if (currentWorkWithNo == this.CurrentWorkWithNo || currentWorkWithNo < 1 || currentWorkWithNo > ((DscTheme)Page.Result.DscTheme).ActualWebLayoutSets.Count())
				{
					return;
				}
				this.SetWebLayoutSet(currentWorkWithNo);
			}
		}

		/// <summary>
		/// The master page is checked before the preview is built. SetWebLayoutSet is called
		/// directly, bypassing LayoutSetChanged's equality check, so each activation rebuilds the
		/// preview for the stored selection.
		/// </summary>
		public override void OnActivate()
		{
			DesignSystemConfiguration.Helpers.CheckMasterPage(Result); 
			JavascriptMethodsClass.SetWebLayoutSet(((DscTheme)Result.DscTheme).GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1);
			base.OnActivate();
		}
		/// <summary>
		/// Insert, update/delete and export/report positions all come from the same LayoutValue
		/// string class. The position handlers validate against these lists.
		/// </summary>
		public IEnumerable<string> InsertActionPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}

		public IEnumerable<string> UpdateDeletePositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}

		/// <summary>
		/// These values are the only ones ActionsInGridPositionChanged accepts.
		/// </summary>
		public IEnumerable<string> ActionsInGridPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue));
			}
		}

		/// <summary>
		/// Enum.GetNames yields the member names that ActionsInGridVisibilityChanged parses back
		/// with Enum.TryParse.
		/// </summary>
		public IEnumerable<string> ActionsInGridVisibility
		{
			get
			{
				return Enum.GetNames(typeof(GridActionsVisibility));
			}
		}

		public IEnumerable<string> ExportReportPositions
		{
			get
			{
				return EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue));
			}
		}

		/// <summary>
		/// Supplies the choices for filter label placement, which FiltersLabelPositionChanged
		/// parses as DescriptionLayoutValue.
		/// </summary>
		public IEnumerable<string> FilterLabelsPositions
		{
			get
			{
				return EnumUtils.InEnum(typeof(DescriptionLayoutValue));
			}
		}

		/// <summary>
		/// Supplies the overflow menu choices, which OverflowMenuPositionChanged parses as
		/// OverflowMenuPositionEnum.
		/// </summary>
		public IEnumerable<string> OverflowMenuPositions
		{
			get
			{
				return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum));
			}
		}

	}
}
