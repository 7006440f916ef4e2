/*
 * Drives the "Work with" step of an HTML wizard by turning javascript callbacks into changes on
 * the wizard result and shared settings singletons, then redrawing a preview. On activation the
 * page turns the selected web layout set into a 1-based number and passes it to the javascript
 * methods, which select that set, reset the preview provider's sample components and rebuild the
 * preview. Change handlers write a value only when it differs from the stored one, then call
 * UpdatePreview. UpdatePreview refreshes enabled states and standard actions before it renders the
 * preview html.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class WorkWithPage : Page
	{
		public override string Description { get { return "Work with"; } }
		public override string Html { get { return WorkWithPageHtml.Html; } }

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// The zero-based index becomes a 1-based number, so the first layout set is number 1;
			// SetWebLayoutSet subtracts the 1 again.
			int currentWorkWithNo = Result.DscTheme.GetWebLayoutSetIndex(Result.SelectedWebLayoutSet) + 1;
			// Calls SetWebLayoutSet directly rather than LayoutSetChanged, so the set is applied
			// even when the number equals the stored CurrentWorkWithNo.
			JavascriptMethodsClass.SetWebLayoutSet(currentWorkWithNo);
			// The base activation runs only after the layout set and preview are in place.
			base.OnActivate();
		}

		///<summary>Gets an enumerator for the supported positions of the insert action.</summary>
		public IEnumerable<string> InsertActionPositions { get { return LanviRa.Utils.EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); } }
		///<summary>Gets an enumerator for the supported positions of the update and delete action.</summary>
		public IEnumerable<string> UpdateDeletePositions { get { return LanviRa.Utils.EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); } }
		///<summary>Gets an enumerator for the supported positions of the action in grid.</summary>
		public IEnumerable<string> ActionsInGridPositions { get { return LanviRa.Utils.EnumUtils.InStringClass(typeof(SettingsWWGridElement.ActionsLayoutValue)); } }
		///<summary>Gets an enumerator for the supported visibilities of the actions in grid.</summary>
		public IEnumerable<string> ActionsInGridVisibility { get { return Enum.GetNames(typeof(Jalnora.SELDAZO.Common.GridActionsVisibility)); } }
		///<summary>Gets an enumerator for the supported positions of the export report action.</summary>
		public IEnumerable<string> ExportReportPositions { get { return LanviRa.Utils.EnumUtils.InStringClass(typeof(SettingsActionElement.LayoutValue)); } }
		///<summary>Gets an enumerator for the supported positions of the filter labels.</summary>
		public IEnumerable<string> FilterLabelsPositions { get { return LanviRa.Utils.EnumUtils.InEnum(typeof(DescriptionLayoutValue)); } }
		///<summary>Gets an enumerator for the supported positions of the overflow menu.</summary>
		public IEnumerable<string> OverflowMenuPositions { get { return LanviRa.Utils.EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum)); } }

		///<summary>Implements javascript methods for the <see cref="WorkWithPage"/> panel.</summary>
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get { return "ww"; } }

			/// <summary>
			/// The setter casts to WorkWithPage, so assigning any other WebPage throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent { get { return (WebPage)this.Page; } set { this.Page = (WorkWithPage)(object)value; } }

			///<summary>Sets the selected web layout set.</summary>
			///<param name="workWithNo">The work with number.</param>
			public void SetWebLayoutSet(int workWithNo)
			{
				// Kept 1-based; LayoutSetChanged(int) compares incoming numbers against it to skip
				// reselecting the current set.
				CurrentWorkWithNo = workWithNo;
				// Subtracting 1 maps the number back to an index, e.g. number 3 selects the set at
				// index 2.
				Page.Result.SelectedWebLayoutSet = Page.Result.DscTheme.GetWebLayoutSet(CurrentWorkWithNo - 1);
				((LanviRaPreviewProvider)Page.Result.PreviewProvider).ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.GridSampleLayout.Get(LanviRa.Utils.Context.Model);
				((LanviRaPreviewProvider)Page.Result.PreviewProvider).ClearSampleComponents();
				// The wait html appears in the preview frame before UpdatePreview builds and sets
				// the real html.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				// Export/report positions stay enabled if either the export checkbox is on or the
				// report action is on by default.
				Parent.SetEnable("ExportReportPositions", Page.Result.LayoutItems.exportEnabled.Value || GarroTixSettings.Instance.StandardActions.Report.DefaultMode);
				// Record count can be toggled only when the layout has a record count textblock
				// and the grid shows a page count.
				Parent.SetEnable("ShowRecordCount", Page.Result.LayoutObject.HasRecordCountTextblock && GarroTixSettings.Instance.Grid.WorkWithGrid.DisplayPageCount);
				Parent.SetEnable("ShowGenericFilter", Page.Result.LayoutObject.SupportsGenericFilters);
				// Each standard action is added or removed from the layout preview by its settings
				// default mode, so the preview follows the current settings on every refresh.
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Insert.DefaultMode, "Insert");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Update.DefaultMode, "Update");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Delete.DefaultMode, "Delete");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Display.DefaultMode, "Display");
				AddRemoveAction(GarroTixSettings.Instance.StandardActions.Report.DefaultMode, "Report");
				AddRemoveAction(GarmeLin.GarroTix.GlobalSettings.ExportStandardAction.DefaultMode, "Export");
				// Rendering comes last so the html reflects the enabled states and actions set
				// above.
				this.Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), this.Page.PreviewFrame);
			}

			/// <summary>
			/// True adds the named action to the layout preview, false removes it.
			/// </summary>
			private void AddRemoveAction(bool test, string actionName)
			{
				if(test)
				{
					Page.Result.LayoutPreviewProvider.AddAction(actionName);
				}
				else
				{
					Page.Result.LayoutPreviewProvider.RemoveAction(actionName);
				}
			}

			///<summary>Actions to execute when controls in group Panel or Page change value.</summary>
			public void LayoutSetChanged(string layoutDescription)
			{
				// Maps the description to a 1-based number and sends it through the range check of
				// the int overload, e.g. index 1 becomes number 2.
				LayoutSetChanged(Page.Result.DscTheme.GetWebLayoutSetIndex(layoutDescription) + 1);
			}
			public void ShowPanelTitleChanged(bool value)
			{
				if(Page.Result.LayoutItems.showPanelTitle.Value != value)
				 { Page.Result.LayoutItems.showPanelTitle.Value = value;
				   UpdatePreview();}
			}

			#region Actions groups
			public void InsertPositionChanged(string position)
			{
				// FirstOrDefault yields null when the position is not listed, so unknown or null
				// positions are ignored.
				if((Page.InsertActionPositions.FirstOrDefault(x => x == position))==null)
				 {return;}
				if(Page.Result.LayoutItems.insertPosition.Value != position)
				{
					Page.Result.LayoutItems.insertPosition.Value =position;
					// The new insert position is copied into the shared RaltaVio settings, not
					// only the wizard result.
					GarmeLin.RaltaVio.RaltaVioSettings.Instance.StandardActions.Insert.Layout = Page.Result.LayoutItems.insertPosition.Value;
					UpdatePreview();
				}
			}
			public void UpdateDeletePositionChanged(string position)
			{
				if((Page.UpdateDeletePositions.FirstOrDefault(x => x == position))==null)
				 {return;}
				if(Page.Result.LayoutItems.updatePosition.Value != position)
				{
					Page.Result.LayoutItems.updatePosition.Value =position;
					// The update/delete position is stored in updatePosition and written to the
					// Delete action's layout in the shared settings.
					GarroTixSettings.Instance.StandardActions.Delete.Layout = Page.Result.LayoutItems.updatePosition.Value;
					UpdatePreview();
				}
			}
			public void ExportReportPositionChanged(string position)
			{
				if((Page.ExportReportPositions.FirstOrDefault(x => x == position))==null)
				 {return;}
				if(Page.Result.LayoutItems.exportPosition.Value != position)
				{
					Page.Result.LayoutItems.exportPosition.Value =position;
					// The export position is written to the Report action's layout in the shared
					// settings.
					GarroTixSettings.Instance.StandardActions.Report.Layout = Page.Result.LayoutItems.exportPosition.Value;
					UpdatePreview();
				}
			}

			public void ActionsInGridPositionChanged(string position)
			{
				if((Page.ActionsInGridPositions.FirstOrDefault(x => x == position))==null)
				 {return;}
				if(Page.Result.LayoutItems.actionsInGridPosition.Value != position)
				{
					Page.Result.LayoutItems.actionsInGridPosition.Value =position;
					// The grid actions position goes to the SubWorkWithGrid settings.
					GarroTixSettings.Instance.Grid.SubWorkWithGrid.ActionsLayout = Page.Result.LayoutItems.actionsInGridPosition.Value;
					UpdatePreview();
				}
			}
			public void ActionsInGridVisibilityChanged(string position)
			{
				Jalnora.SELDAZO.Common.GridActionsVisibility value;
				// Enum.TryParse is case-sensitive here and also accepts numeric strings, so "7"
				// parses even if no member has that value.
				if(!Enum.TryParse(position, out value))		{			return;		}
				if(Page.Result.LayoutItems.actionsInGridVisibility.Value != value)
				{
					Page.Result.LayoutItems.actionsInGridVisibility.Value = value;
					UpdatePreview();
				}
			}

			public void OverflowMenuPositionChanged(string position)
			{
				Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionEnum value;
				// Strings that don't parse as an overflow menu position are ignored without
				// changing anything.
				if(!Enum.TryParse(position, out value))		{			return;		}
				if(Page.Result.LayoutItems.overflowPosition.Value != value)
				{
					Page.Result.LayoutItems.overflowPosition.Value = value;
					UpdatePreview();
				}
			}

			#endregion
			#region Filters locations
			public void FiltersLabelPositionChanged(string position)
			{
				Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue value;
				// Strings that don't parse as a description layout are ignored.
				if(!Enum.TryParse(position, out value))		{			return;		}
				if(Page.Result.LayoutItems.filterLabelPosition.Value != value)
				{
					Page.Result.LayoutItems.filterLabelPosition.Value = value;
					// The designer settings keep the enum member name as a string.
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.FilterDescriptionLayout = Page.Result.LayoutItems.filterLabelPosition.Value.ToString();
					UpdatePreview();
				}
			}
			#endregion
			#region CHECKS
			public void DisplayEnabledClicked(bool value)
			{
				// Checkbox handlers skip the preview rebuild when the box already has the stored
				// value.
				if(Page.Result.LayoutItems.displayActionEnabled.Value != value)
				{	Page.Result.LayoutItems.displayActionEnabled.Value = value;
					UpdatePreview();}
			}
			public void ExportEnabledClicked(bool value)
			{
				if(Page.Result.LayoutItems.exportEnabled.Value != value)
				{	Page.Result.LayoutItems.exportEnabled.Value = value;
					UpdatePreview();}
			}
			public void ReportEnabledClicked(bool value)
			{
				if(Page.Result.LayoutItems.reportEnabled.Value != value)
				{	Page.Result.LayoutItems.reportEnabled.Value = value;
					UpdatePreview();}
			}

			public void ColumnSelectionEnabledClicked(bool value)
			{
				if(Page.Result.LayoutItems.columnSelectionEnabled.Value != value)
				{	Page.Result.LayoutItems.columnSelectionEnabled.Value = value;
					UpdatePreview();}
			}

			public void ShowRowsPerPageClicked(bool value)
			{
				// The flag is compared and stored on Result itself, while both settings receive
				// the rowsPerPage value from LayoutItems.
				if(Page.Result.showRowsPerPage != value)
				{
					Page.Result.showRowsPerPage = value;
					// Both the designer settings and the RaltaVio grid settings get the same page
					// options.
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
					GarmeLin.RaltaVio.RaltaVioSettings.Instance.Grid.PageDefaultOptions = Page.Result.LayoutItems.rowsPerPage.Value;
					UpdatePreview();
				}
			}

			public void ShowPageCountClicked(bool value)
			{
				// Only a changed value triggers a preview rebuild.
				if(Page.Result.LayoutItems.showPageCount.Value != value)
				{	Page.Result.LayoutItems.showPageCount.Value = value;
					UpdatePreview();}
			}
			public void ShowRecordCountClicked(bool value)
			{
				// Only a changed value is stored and shown.
				if(Page.Result.LayoutItems.showRecordCount.Value != value)
				{	Page.Result.LayoutItems.showRecordCount.Value = value;
					UpdatePreview();}
			}
			public void ShowGenericFilterClicked(bool value)
			{
				// Only a changed value is stored and shown.
				if(Page.Result.LayoutItems.showGenericFilter.Value != value)
				{	Page.Result.LayoutItems.showGenericFilter.Value = value;
					UpdatePreview();}
			}
			#endregion
			#region Previous...Last buttons
			///<summary>Actions to execute when user wants to see a previous/next examples.</summary>
			public void LayoutSetChanged(int currentWorkWithNo)
			{
				// Accepts numbers from 1 to the number of layout sets, excluding the current one;
				// with three sets, 0 and 4 are ignored, as is 2 while set 2 is shown.
				if((currentWorkWithNo <= Page.Result.DscTheme.ActualWebLayoutSets.Count)
				 && (currentWorkWithNo >= 1)
				 && (currentWorkWithNo != CurrentWorkWithNo))
				{	SetWebLayoutSet(currentWorkWithNo); }
			}
			#endregion

		}
	}
}
