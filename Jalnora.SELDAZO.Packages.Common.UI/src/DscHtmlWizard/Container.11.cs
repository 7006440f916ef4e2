/*
 * Gathers the wizard's final choices and applies them to the design system in the background, or
 * discards cached settings when the user cancels. On close, values from the shared wizard state
 * are copied into a DscWizardResult. That object is then queued on a background task, which passes
 * it with the current model to ApplyChanges.Do. On cancel, three settings caches are reset after
 * the base cancel logic runs. The container also forwards temporary-domain cleanup to the layout
 * preview provider and keeps a flag that records theme changes.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils.UI.HtmlWizard;
using System.Windows.Forms;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using Artech.Packages.GeneXusUI.BulkStyling;
using Artech.Packages.GeneXusUI.BulkStyling.Wizards.ColorScheme.ColorSchemeConfiguration;
using Artech.Architecture.Common;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
		/// <summary>
		/// This background job reads parameters[0] as the DscWizardResult given to Enqueue and
		/// returns whatever ApplyChanges.Do reports. A missing first argument or one of another
		/// type fails at the cast.
		/// </summary>
		public class ApplyChangesBackground : LanviRa.Utils.Threading
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool Task(params object[] parameters)
			{
				return ApplyChanges.Do((DscWizardResult)parameters[0], Context.Model);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnClose()
		{
			// The snapshot is built before base.OnClose runs. ItemsSizes is the only member copied
			// into a new list; the other members refer to the objects held by the wizard state.
			DscWizardResult dscWizardResult = new DscWizardResult();
			dscWizardResult.LayoutItemsDefinition = base.Result.LayoutItems.Members;
			dscWizardResult.Images = base.Result.Images;
			dscWizardResult.DscSettings = base.Result.DscTheme.DscSettings;
			dscWizardResult.SelectedThemeName = base.Result.DscTheme.Name;
			dscWizardResult.SelectedSizes = new List<SizableItem>(base.Result.ItemsSizes);
			dscWizardResult.OutMasterPageDescription = base.Result.OutMasterPageDescription;
			dscWizardResult.OverwriteMasterPage = base.Result.OverwriteMasterPage;
			// SelectedWebLayoutSet and SelectedColorScheme are stored on the state in a looser
			// form, so the casts fail if they hold another type.
			dscWizardResult.SelectedWebLayoutSet = (WebLayoutSet)base.Result.SelectedWebLayoutSet;
			dscWizardResult.SetDefaultMasterPage = base.Result.SetDefaultMasterPage;
			dscWizardResult.OutMasterPageName = base.Result.OutMasterPageName;
			dscWizardResult.SelectedColorSchemeColors = base.Result.SelectedColorSchemeColors;
			dscWizardResult.ActualStyleType = base.Result.DscTheme.ActualType;
			dscWizardResult.ResetStyle = base.Result.ResetStyle;
			dscWizardResult.SelectedColorSchemeName = (string)base.Result.SelectedColorScheme;
			dscWizardResult.DefaultUX = base.Result.DscTheme.DefaultUX;
			dscWizardResult.ColoredImages = base.Result.DscTheme.ActualImages;
			dscWizardResult.SetDefaultTheme = base.Result.SetDefaultTheme;
			dscWizardResult.ActualStyleName = (string)base.Result.DscTheme.ActualName;
			// Only the master page's name and description pass on to the apply step, wrapped in a
			// WebPanelItem.
			dscWizardResult.SelectedMasterPageItem = new WebPanelItem(base.Result.MasterPage.Name, base.Result.MasterPage.Description);
			dscWizardResult.MasterPageItemValues = base.Result.MasterPageItemsValues;
			// The task is queued with the snapshot as its single parameter, and the feedback text
			// is shown while it runs.
			new ApplyChangesBackground
			{
				FeedbackDialogText = "Applying changes to the design system"
			}.Enqueue(dscWizardResult);
			base.OnClose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnCancel()
		{
			// Unlike OnClose, cancelling clears the three settings caches after the base cancel
			// completes.
			base.OnCancel();
			K2BGeneralSettings.InstanceCache.ResetCache();
			WebPanelDesignerSettings.InstanceCache.ResetCache();
			GarroTixSettings.ResetCache(Context.Model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// The call is delegated to the layout preview provider held in the shared wizard
			// state.
			base.Result.LayoutPreviewProvider.DropTmpDomains();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnThemeChanged(object sender, EventArgs e)
		{
			ThemeChanged = true;
		}
	}
}
