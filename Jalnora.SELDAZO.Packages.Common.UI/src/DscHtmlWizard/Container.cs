using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using K2B = Jalnora.SELDAZO.Common;	
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using Artech.Architecture.Common.Helpers;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System.Collections.Generic;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Udm.Framework;
using GarmeLin.GarroTix;
using LanviRa.KBUtilities;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Context = LanviRa.Utils.Context;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	/// <summary>
	/// Wizard container for the design system configuration. Closing it applies the collected
	/// choices to the current model, and cancelling it discards the cached settings.
	/// </summary>
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnClose()
		{
			 // The selections are copied from Result into a separate result object so that
			 // applying them depends only on this snapshot. The sizes list is copied into a new
			 // list, so later edits to Result.ItemsSizes do not reach it.
			 DscWizardResult dscWizardResult = new DscWizardResult 
															   { 
																   SelectedThemeName = Result.DscTheme.Name
																   , ActualStyleType = Result.DscTheme.ActualType
																   , ActualStyleName = Result.DscTheme.ActualName
																   , CustomStyleName = Result.CustomStyleName
																   , DefaultUX = Result.DscTheme.DefaultUX
																   , ColoredImages =  Result.DscTheme.ActualImages
																   , SelectedMasterPageItem = new WebPanelItem(	Result.MasterPage.Name, 
																											   Result.MasterPage.Description)
																   
																   , MasterPageItemValues = Result.MasterPageItemsValues
																   , SelectedColorSchemeName = Result.SelectedColorScheme
																   , SelectedColorSchemeColors = Result.SelectedColorSchemeColors
																   , Images = Result.Images
																   , OutMasterPageName = Result.OutMasterPageName
																   , OutMasterPageDescription = Result.OutMasterPageDescription
																   , OverwriteMasterPage = Result.OverwriteMasterPage
																   , SetDefaultMasterPage = Result.SetDefaultMasterPage
																   , SetDefaultTheme = Result.SetDefaultTheme
																   , ResetStyle = Result.ResetStyle
																   , DscSettings = Result.DscTheme.DscSettings
																   , SelectedSizes = new List<SizableItem>(Result.ItemsSizes)
																   , SelectedWebLayoutSet = Result.SelectedWebLayoutSet
																   , LayoutItemsDefinition = Result.LayoutItems.Members
																   , EnableBaseColorSelection = Result.EnableBaseColorSelection
																   , EnableDarkModeSelection = Result.EnableDarkModeSelection
																   , EnableLanguageSelection = Result.EnableLanguageSelection
																   , DefaultBaseColor = Result.DefaultBaseColor
																   , DefaultColorVariant = Result.DefaultColorVariant
															   };

			// The changes are applied before base.OnClose runs, while Result and Context.Model are
			// still the ones the wizard edited.
			ApplyChanges.Background(dscWizardResult, Context.Model);
			base.OnClose();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnCancel()
        {
            // The base cancel runs first. The caches are cleared afterwards, so later reads
            // rebuild the settings from the model.
            base.OnCancel();

            // If we cancel the wizard while changing the artifacts we have to clear the cache so when the
            // Generate method is called all the Instance objects have updated values

            // We will clear the instances that may have changed while the wizard was opened
            K2B.Entities.SELDAZOGeneralSettings.InstanceCache.ResetCache();
            // The web panel designer settings are cleared as well, because the wizard may have
            // changed them while it was open.
            WebPanelDesignerSettings.ResetCache(Context.Model);
            // This cache is cleared per model, unlike the two global caches above.
            GarroTixSettings.ResetCache(Context.Model);
        }
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// The temporary domains are created for the layout preview. Callers decide when to
			// drop them.
			Result.LayoutPreviewProvider.DropTmpDomains();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnThemeChanged(object sender, System.EventArgs e)
		{
			ThemeChanged = true;
		}

		// The wizard form creates its container with its browser; the constructor makes the state the pages share
		// (Result), sets the theme change flag the pages clear and adds the pages. The state is made for the open
		// model; the pages follow the order of the design choices: theme, colors, master page and its headers and
		// footers, options, then the sizes pages and the work with layout. The pages with no icon of their own stand in
		// a group, under a separator (the icons' step list shows a group's icons at its heading).
		public Container(LanviRa.Utils.UI.Controls.WebBrowser browser) : base("Design System", browser, false, true)
		{
			Result = new State(Context.Model);
			Result.ThemeChanged += OnThemeChanged;
			AddPage(new ThemesPage(Result));
			AddPage(new ColorsPage(Result));
			AddPage(new MasterPagesPage(Result));
			Items.Add(new Separator("Master page options", "MasterPageOptions_Normal.svg", "MasterPageOptions_Selected.svg"));
			AddPage(new HeadersAndFootersPage(Result));
			AddPage(new OptionsPage(Result));
			Items.Add(new Separator("Layout", "Layout_Normal.svg", "Layout_Selected.svg"));
			AddPage(new ButtonsPage(Result));
			AddPage(new ControlsPage(Result));
			AddPage(new FormPage(Result));
			AddPage(new GridsPage(Result));
			AddPage(new WorkWithPage(Result));
		}

		public State Result { get; }

		public bool ThemeChanged { get; set; }
	}
}
