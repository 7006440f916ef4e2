/*
 * Drives the wizard's "Work with" page, where the user picks a web layout set and sets action
 * positions, grid options and filter labels while a live preview updates. On activation the page
 * turns the selected layout set into a 1-based number and passes it to
 * JavascriptMethodsClass.SetWebLayoutSet, which loads that set into the preview. The nested
 * JavascriptMethods handlers each follow one pattern. They reject input that is not one of the
 * page's option values, return early when the value is unchanged, and store the value in
 * Result.LayoutItems. Some also copy it into a settings singleton, and then they re-render the
 * preview through UpdatePreview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using Artech.Common.Framework.Guid;
using Artech.Common.Framework.Organization;
using Artech.Common.Framework.Commands;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Collections;
using LanviRa.KBUtilities;
using Jalnora.SELDAZO.Common.Win32;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Architecture.Common.Services;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Common.Framework.Resources;
using LanviRa.Resources;
using Artech.Architecture.Common.Mappings;
using Artech.Architecture.Common.Identity;
using Artech.Common.Properties;
using Artech.Common.Helpers.Reflection;
using CefSharp;
using LanviRa.Utils.UI.Controls;
using Artech.Architecture.BL.Framework.ObjLog;
using Artech.Architecture.BL.Framework.ObjLog.Commands;
using Artech.Architecture.BL.Framework.ObjLog.Logs;
using Artech.Architecture.UI.Framework.Dependencies;
using Artech.Genexus.Common;
using Newtonsoft.Json.Linq;
using GarmeLin.RaltaVio;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class WorkWithPage : Page
    {
        public override string Description { get { return "Work with"; } }

		public override string Html {
			get { return this.WorkWithPageHtml.Html; }
        }

        public override void OnActivate()
        {
			// The master page check runs before the layout set number is computed and the preview
			// is rebuilt, and base.OnActivate runs last, after the preview has been prepared.
			Helpers.CheckMasterPage(this.Result);

            // The index is shifted to a 1-based number, so the set at index 0 becomes 1;
            // SetWebLayoutSet subtracts the one again.
            var currentWorkWithNo = this.Result.DscTheme.GetWebLayoutSetIndex(this.Result.SelectedWebLayoutSet) + 1;
            JavascriptMethodsClass.SetWebLayoutSet(currentWorkWithNo);

            base.OnActivate();
        }

        /// <summary>
        /// The position lists also serve as whitelists: each *PositionChanged handler ignores any
        /// string that is not in its list. Insert, update/delete and export positions all draw on
        /// the same LayoutValue values.
        /// </summary>
        public IEnumerable<string> InsertActionPositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> UpdateDeletePositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> ActionsInGridPositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsWWGridElement.ActionsLayoutValue)); }
        }

        public IEnumerable<string> ActionsInGridVisibility
        {
            // These are the enum member names, which ActionsInGridVisibilityChanged parses back
            // with Enum.TryParse.
            get { return Enum.GetNames(typeof(GridActionsVisibility)); }
        }

        public IEnumerable<string> ExportReportPositions
        {
            get { return EnumUtils.InStringClass(typeof(GarmeLin.GarroTix.SettingsActionElement.LayoutValue)); }
        }

        public IEnumerable<string> FilterLabelsPositions
        {
            get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); }
        }

        public IEnumerable<string> OverflowMenuPositions
        {
            get { return EnumUtils.InEnum(typeof(OverflowMenuPositionEnum)); }
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get { return "ww"; } }

			public WebPage Parent
			{
				get { return Page; }
				// The setter casts, so assigning any WebPage that is not a WorkWithPage throws
				// InvalidCastException.
				set { Page = (WorkWithPage)value; }
			}

			/// <summary>
			/// No range check happens here; LayoutSetChanged(int) checks the range before calling,
			/// while OnActivate passes its number directly.
			/// </summary>
			public void SetWebLayoutSet(int workWithNo)
			{
				CurrentWorkWithNo = workWithNo;

                // The stored number is 1-based and GetWebLayoutSet takes a 0-based index, so
                // workWithNo 2 selects the set at index 1.
                Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);

                // The preview content comes from the new set's grid sample for the current model.
                // Sample components are then cleared so that none from the previous set stay in
                // the preview.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
                Page.Result.PreviewProvider.ClearSampleComponents();

                // A waiting page is shown in the preview frame before the potentially slow rebuild
                // in UpdatePreview.
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }


            /// <summary>
            /// Recomputes which controls are enabled, syncs the preview's action buttons with the
            /// settings, and then renders the preview HTML. Every change handler ends here.
            /// </summary>
            private void UpdatePreview()
            {
                // Export/report positions are enabled when export is checked in this page or when
                // the Report action is on by default in the settings.
                Page.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
                // Record count is offered only when the layout object has a record count textblock
                // and the work-with grid setting displays the page count.
                Page.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock
                    && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);

                Page.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);

                // The preview's actions follow each action's DefaultMode in the settings
                // singletons, not the LayoutItems checkboxes edited on this page.
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
                AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
                AddRemoveAction(GlobalSettings.ExportStandardAction.DefaultMode, "Export");

                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

			private void AddRemoveAction(bool test, string actionName)
			{
				if (test)
                    Page.Result.LayoutPreviewProvider.AddAction(actionName);
				else
                    Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
			
            }
            
			#region IWorkWithJavascriptMethods Members

			/// <summary>
			/// The description is mapped to an index, and the index is shifted by one. The int
			/// overload then drops any result outside 1..ActualWebLayoutSets.Count, so the
			/// description only takes effect if it yields an index in range.
			/// </summary>
			public void LayoutSetChanged(string layoutDescription)
			{
                LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}

			public void ShowPanelTitleChanged(bool value)
			{
				// An unchanged value returns early so the preview is not rebuilt needlessly; every
				// handler below uses the same guard.
				if (Page.Result.LayoutItems.showPanelTitle.Value == value)
					return;

				Page.Result.LayoutItems.showPanelTitle.Value = value;
				UpdatePreview();
			}

			public void InsertPositionChanged(string position)
			{
                // Strings are reference types, so FirstOrDefault returns null when no entry
                // matches; such a position is ignored.
                if (((WorkWithPage)Page).InsertActionPositions.FirstOrDefault(x => x == position) == null)
                    return;

				// The double negation means the handler returns when the value equals the current
				// one.
				if (!(Page.Result.LayoutItems.insertPosition.Value != position))
					return;

				Page.Result.LayoutItems.insertPosition.Value = position;
				// Insert's layout goes to RaltaVioSettings, while the other position handlers
				// write to GarroTixSettings.
				RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
				UpdatePreview();
			}

			public void UpdateDeletePositionChanged(string position)
			{
                if (((WorkWithPage)Page).UpdateDeletePositions.FirstOrDefault(x => x == position) == null)
                    return;

                if (!(Page.Result.LayoutItems.updatePosition.Value != position))
					return;

				Page.Result.LayoutItems.updatePosition.Value = position;
				// The single update/delete position is written to the Delete action's layout
				// setting.
				GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
				UpdatePreview();
			}

			public void ExportReportPositionChanged(string position)
			{ 
                if (((WorkWithPage)Page).ExportReportPositions.FirstOrDefault(x => x == position) == null) 
                    return; 

                if (Page.Result.LayoutItems.exportPosition.Value == position) 
                    return; 

                Page.Result.LayoutItems.exportPosition.Value = position; 
                // The export position is stored as the Report action's layout.
                GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value; 

                UpdatePreview(); 
            }

			public void ActionsInGridPositionChanged(string position)
			{
                if (((WorkWithPage)Page).ActionsInGridPositions.FirstOrDefault(x => x == position) == null)
                    return;

                if (Page.Result.LayoutItems.actionsInGridPosition.Value == position)
					return;

				Page.Result.LayoutItems.actionsInGridPosition.Value = position;
				// The grid actions position is applied to the sub work-with grid setting.
				GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
				UpdatePreview();
			}

			public void ActionsInGridVisibilityChanged(string position)
			{
				var v = default(GridActionsVisibility);
				// Enum.TryParse is case-sensitive by default, and it also accepts numeric strings
				// such as "1", which then pass the guard.
				if (!Enum.TryParse<GridActionsVisibility>(position, out v))
					return;

				if (Page.Result.LayoutItems.actionsInGridVisibility.Value == v)
					return;

                Page.Result.LayoutItems.actionsInGridVisibility.Value = v;
				UpdatePreview();
			}

			public void OverflowMenuPositionChanged(string position)
			{
				var pos = OverflowMenuPositionEnum.Right;
				if (!Enum.TryParse<OverflowMenuPositionEnum>(position, out pos))
					return;
				if (Page.Result.LayoutItems.overflowPosition.Value == pos)
					return;
				Page.Result.LayoutItems.overflowPosition.Value = pos;
				UpdatePreview();
			}

			public void FiltersLabelPositionChanged(string position)
			{
				// A name that does not parse leaves the stored position untouched.
				DescriptionLayoutValue v;
				if (!Enum.TryParse(position, out v))
					return;

				if (Page.Result.LayoutItems.filterLabelPosition.Value == v)
					return;

				Page.Result.LayoutItems.filterLabelPosition.Value = v;
				// The setting keeps the enum member's name as a string, not its numeric value.
				WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
				UpdatePreview();
			}

			public void DisplayEnabledClicked(bool value)
			{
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
				if (Page.Result.LayoutItems.columnSelectionEnabled.Value == value)
					return;
				Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
				UpdatePreview();
			}

			public void ShowRowsPerPageClicked(bool value)
			{
				// This flag lives on Result rather than on LayoutItems. On a change, the current
				// rowsPerPage value, not the boolean, is copied into both settings singletons.
				if (Page.Result.showRowsPerPage == value)
					return;
				Page.Result.showRowsPerPage = value;
				// The same rows-per-page options go to both the web panel designer and RaltaVio
				// grid settings.
				WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
				RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
				UpdatePreview();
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
            /// Accepts only a new number from 1 to the count of layout sets. With 3 sets, 0 and 4
            /// are ignored, while 2 loads the set at index 1.
            /// </summary>
            public void LayoutSetChanged(int currentWorkWithNo)
            {
                if (currentWorkWithNo == CurrentWorkWithNo)
                    return;

                if ((currentWorkWithNo > Page.Result.DscTheme.ActualWebLayoutSets.Count) || (currentWorkWithNo < 1))
                    return;

                SetWebLayoutSet(currentWorkWithNo);
            }
			#endregion
		}
    }
}
