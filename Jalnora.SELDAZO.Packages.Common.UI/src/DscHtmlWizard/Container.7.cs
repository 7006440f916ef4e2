/*
 * Wizard container that saves or throws away a design-system configuration session when the wizard
 * ends. On close it copies the shared wizard state in Result into a DscWizardResult and queues it
 * on a background worker, which passes it to ApplyChanges.Do together with the current model. On
 * cancel it clears the settings caches for general settings, web panel designer settings and the
 * GarroTix settings of the current model. It also clears the layout preview's temporary domains on
 * request and records theme changes.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Extensibility;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Packages.Common.UI.Forms;
using Jalnora.SELDAZO.Packages.Common.UI.Wizards.DSConfiguration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.Common.Style.ThemeAndColorSchemes.ThemeAndColorSchemes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	#region Container

	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		#region Methods
		public override void OnClose()
		{
			// Builds a separate result object from the wizard state, so the background work reads
			// this object rather than the live Result.
			DscWizardResult result = new DscWizardResult();

			// The List constructor copies the size entries into a new list, so adding to or
			// removing from Result.ItemsSizes later leaves this list as it is. The other
			// assignments share references.
			result.SelectedSizes = new List<SizableItem>(Result.ItemsSizes);
			result.Images = Result.Images;
			result.ResetStyle = Result.ResetStyle;

			result.OverwriteMasterPage = Result.OverwriteMasterPage;
			result.SelectedWebLayoutSet = Result.SelectedWebLayoutSet;
			result.ActualStyleName = Result.DscTheme.ActualName;
			result.LayoutItemsDefinition = Result.LayoutItems.Members;
			result.ActualStyleType = Result.DscTheme.ActualType;
			// Only the master page's name and description are carried over, wrapped in a new
			// WebPanelItem.
			result.SelectedMasterPageItem = new WebPanelItem(Result.MasterPage.Name, Result.MasterPage.Description);
			result.SelectedThemeName = Result.DscTheme.Name;
			result.SelectedColorSchemeName = Result.SelectedColorScheme;
			result.DefaultUX = Result.DscTheme.DefaultUX;
			result.MasterPageItemValues = Result.MasterPageItemsValues;
			result.DscSettings = Result.DscTheme.DscSettings;
			result.ColoredImages = Result.DscTheme.ActualImages;
			result.OutMasterPageName = Result.OutMasterPageName;
			result.OutMasterPageDescription = Result.OutMasterPageDescription;

			result.SetDefaultTheme = Result.SetDefaultTheme;
			result.SetDefaultMasterPage = Result.SetDefaultMasterPage;
			result.SelectedColorSchemeColors = Result.SelectedColorSchemeColors;

			// The result is queued before base.OnClose runs, and the work happens on the worker
			// behind a feedback dialog.
			ApplyChangesBackground TheThread = new ApplyChangesBackground();
			TheThread.FeedbackDialogText = "Applying changes to the design system";
			TheThread.Enqueue(result);

            base.OnClose();
        }

		public override void OnCancel()
		{
			base.OnCancel();

			K2BGeneralSettings.InstanceCache.ResetCache();
			WebPanelDesignerSettings.InstanceCache.ResetCache();

			GarroTixSettings.ResetCache(LanviRa.Utils.Context.Model);
        }

		#endregion


		#region Background Threads

		public class ApplyChangesBackground : Threading
		{
			public override bool Task(params object[] parameters)
			{

				// parameters[0] must be the DscWizardResult queued in OnClose, or the cast throws.
				// The bool from ApplyChanges.Do becomes the task's return value.
				return ApplyChanges.Do((DscWizardResult)parameters[0], LanviRa.Utils.Context.Model);
			}
		}

		public void DropTmpDomains()
        {
			Result.LayoutPreviewProvider.DropTmpDomains();
		}


		#endregion

		#region Event Handlers
		/// <summary>
		/// Sets the container's ThemeChanged flag when the state reports a theme change.
		/// </summary>
		private void ResultThemeChanged(object sender, System.EventArgs e)
        {
			ThemeChanged = true;
		}
        #endregion
    }

    #endregion
}
