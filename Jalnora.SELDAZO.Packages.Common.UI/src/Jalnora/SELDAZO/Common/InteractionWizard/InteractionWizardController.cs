/*
 * Lists the theme and layout variants available for each web-form mode, then applies a chosen
 * variant to a model in two background passes. ChangeInteractionVariant opens an output section
 * and packs eight positional arguments for UpdateTheme_DoWork. That handler writes colors, logo,
 * color scheme and the theme object; its completion handler reads the first three items back. The
 * completion handler then looks up the theme and master page and pushes them into the master page,
 * model properties, designer defaults and pattern settings. Finally it asks whether to reapply
 * instances; on Yes a second worker reapplies them and triggers a full rebuild only when no
 * instance failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilder;
using Jalnora.SELDAZO.WebPanelBuilder.PanelBuilder.WorkWith;
using Jalnora.SELDAZO.WebPanelBuilder.PanelBuilder.EntityManager;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Services;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilder.PanelBuilder.Layout;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using System.IO;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using System.Drawing;
using System.Drawing.Imaging;
using Artech.Common.UI.Forms;
using System.Windows.Forms;
using GarmeLin.K2B.BuildMessages;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Cache;
using Jalnora.SELDAZO.Common.GeneratorsProperties;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.UI.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using GarmeLin.RaltaVio;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.ObjectsPatternsSync;
using Artech.Genexus.Common.Properties.MODEL;
using LanviRa.ApplicationServices;
using LanviRa.ApplicationServices.KBServices.Impl;

namespace Jalnora.SELDAZO.Common.InteractionWizard
{
	/// <summary>
	/// Stateless apart from the handlers it wires into BackgroundWorker instances, which share data
	/// only through the positional List&lt;object&gt; passed as the worker argument.
	/// </summary>
	public class InteractionWizardController
    {
		/// <summary>
		/// Picks the variant catalogue by mode; any value other than the two handled ones throws
		/// instead of returning an empty collection.
		/// </summary>
		public static ICollection<InteractionVariant> GetInteractionVariants(WebFormDefaults webFormDefaults)
		{
			switch (webFormDefaults)
			{
				case WebFormDefaults.ClassicHTML:
					return GetPreviousVersionCompatibleInteractionVariants();
				case WebFormDefaults.ResponsiveWebDesign:
					return GetResponsiveInteractionVariants();
				default:
					throw new Exception(Messages.LanviRaInteracionUnsupportedWebFormDefaults);
			}
		}

		/// <summary>
		/// Builds a fresh list on every call, so callers may modify the result; all four entries
		/// share the second, fifth and sixth arguments and differ in the remaining arguments.
		/// </summary>
		private static ICollection<InteractionVariant> GetPreviousVersionCompatibleInteractionVariants()
        {
            List<InteractionVariant> interactionVariants = new List<InteractionVariant>();

            interactionVariants.Add(new InteractionVariant("K2BModern Green", "K2BModern", Resources.K2BModern, "K2BModern", "K2BWWMasterPageModern", "K2BModern"));
            interactionVariants.Add(new InteractionVariant("K2BModern Blue", "K2BModern", Resources.K2BModernBlue, "K2BModernBlue", "K2BWWMasterPageModern", "K2BModern"));
            interactionVariants.Add(new InteractionVariant("K2BModern Grey", "K2BModern", Resources.K2BModernGrey, "K2BModernGrey", "K2BWWMasterPageModern", "K2BModern"));
            interactionVariants.Add(new InteractionVariant("K2BModern Bordeaux", "K2BModern", Resources.K2BModernBordeaux, "K2BModernBordeaux", "K2BWWMasterPageModern", "K2BModern"));

            return interactionVariants;
        }

		/// <summary>
		/// Three groups follow: one K2BOrion entry, four regular-size K2BFlat entries, and two sets
		/// of four compact entries.
		/// </summary>
		private static ICollection<InteractionVariant> GetResponsiveInteractionVariants()
		{
			List<InteractionVariant> interactionVariants = new List<InteractionVariant>();

			interactionVariants.Add(new InteractionVariant("K2BOrion", "K2BOrion", Resources.K2BOrion, "K2BOrion", "K2BWWMasterPageOrion", "K2BOrion"));

			interactionVariants.Add(new InteractionVariant("K2BFlat Orange", "K2BFlat (Regular Size)", Resources.K2BFlatOrange, "K2BFlat", "K2BWWMasterPageFlat", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Blue", "K2BFlat (Regular Size)", Resources.K2BFlatBlue, "K2BFlatBlue", "K2BWWMasterPageFlat", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Green", "K2BFlat (Regular Size)", Resources.K2BFlatGreen, "K2BFlatGreen", "K2BWWMasterPageFlat", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Bordeaux", "K2BFlat (Regular Size)", Resources.K2BFlatBordeaux, "K2BFlatBordeaux", "K2BWWMasterPageFlat", "K2BFlat"));

			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Orange", "K2BFlat (Compact Size)", Resources.K2BFlatCompactOrange, "K2BFlatCompact", "K2BWWMasterPageFlat", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Blue", "K2BFlat (Compact Size)", Resources.K2BFlatCompactBlue, "K2BFlatCompactBlue", "K2BWWMasterPageFlat", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Green", "K2BFlat (Compact Size)", Resources.K2BFlatCompactGreen, "K2BFlatCompactGreen", "K2BWWMasterPageFlat", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Bordeaux", "K2BFlat (Compact Size)", Resources.K2BFlatCompactBordeaux, "K2BFlatCompactBordeaux", "K2BWWMasterPageFlat", "K2BFlat"));
			
			// These repeat the first string and colour argument of the compact group above and
			// differ only in the second string, the image resource and the fifth argument, so code
			// that tells variants apart must not key on the first string alone.
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Orange", "K2BFlat (Compact Size, Full Screen)", Resources.K2BFlatCompactOrangeFull, "K2BFlatCompact", "K2BWWMasterPageFlatCompact", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Blue", "K2BFlat (Compact Size, Full Screen)", Resources.K2BFlatCompactBlueFull, "K2BFlatCompactBlue", "K2BWWMasterPageFlatCompact", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Green", "K2BFlat (Compact Size, Full Screen)", Resources.K2BFlatCompactGreenFull, "K2BFlatCompactGreen", "K2BWWMasterPageFlatCompact", "K2BFlat"));
			interactionVariants.Add(new InteractionVariant("K2BFlat Compact Bordeaux", "K2BFlat (Compact Size, Full Screen)", Resources.K2BFlatCompactBordeauxFull, "K2BFlatCompactBordeaux", "K2BWWMasterPageFlatCompact", "K2BFlat"));
			
			return interactionVariants;
		}

		/// <summary>
		/// Runs on the worker thread and reads the list built by ChangeInteractionVariant by
		/// position: 0 model, 2 variant, 4 colors, 5 logo, 6 logo name, 7 color scheme; index 1 is
		/// passed through untouched and index 3 is not read.
		/// </summary>
		public void UpdateTheme_DoWork(object sender, DoWorkEventArgs e)
		{
			List<object> argument = e.Argument as List<object>;
			
			KBModel model             = argument[0] as KBModel;

			InteractionVariant variant = argument[2] as InteractionVariant;

			Dictionary<string, string> selectedColors = argument[4] as Dictionary<string, string>;
			
			System.Drawing.Image selectedLogo = argument[5] as System.Drawing.Image;

			string selectedLogoName = argument[6] as string;
			
			string selectedColorScheme = argument[7] as string;

			// A null or empty colour map resets the model's theme colours rather than leaving the
			// current ones, so passing nothing is a deliberate "reset" request.
			if (selectedColors == null || selectedColors.IsEmpty())
			{
				ModelThemeProperties.ResetThemeColors(model);
			}
			else
			{
				ThemeColorsProperty.SetColors(model, selectedColors);
			}


			// A null logo leaves the current application logo untouched.
			if (selectedLogo != null)
			{
				MemoryStream ms = new MemoryStream();
				// The explicit cast passes null through but throws if the stored logo is some
				// other object type.
				Jalnora.Genexus.Common.Objects.Image sourceImage = (Jalnora.Genexus.Common.Objects.Image)ModelThemeProperties.GetApplicationLogo(model);
				string sourceImageData = null;

				if (sourceImage != null)
				{
					// The current logo is re-encoded as PNG and then as Base64 so it can be
					// compared with the selected logo encoded the same way.
					sourceImage.DefaultImageReference.Image.GetImage().Image.Save(ms, ImageFormat.Png);
					sourceImageData = Convert.ToBase64String(ms.ToArray());
				}

				// A second stream keeps the selected logo's bytes separate from the current logo's
				// bytes written above.
				ms = new MemoryStream();
				selectedLogo.Save(ms, ImageFormat.Png);

				// A new image object is created only when the encodings differ; with no current
				// logo the comparison string is null, so any selected logo counts as new.
				if (!Convert.ToBase64String(ms.ToArray()).Equals(sourceImageData))
				{
					// Picks a free image name so an existing image object with the same name is
					// never overwritten.
					string logoName = GetImageName(model, selectedLogoName);

					Jalnora.Genexus.Common.Objects.Image newImage = new Jalnora.Genexus.Common.Objects.Image(model);
					newImage.Name = logoName;

					// The PNG is written to the temp folder because SingleImage.FromFile loads
					// from a path; the file name is the resolved logo name plus ".png".
					string newPath = Path.GetTempPath() + logoName + ".png";
					selectedLogo.Save(newPath, ImageFormat.Png);

					ImageItem imageItem = new ImageItem(model);
					imageItem.Image = SingleImage.FromFile(model, newPath);
					newImage.LocalizableImagePart.Images.Add(imageItem);
					// The image must be saved before it is set as the application logo below.
					newImage.Save();

					ModelThemeProperties.SetApplicationLogo(model, newImage);
				}
			}

			// An empty or null scheme name keeps the model's current color scheme.
			if (!string.IsNullOrEmpty(selectedColorScheme))
			{
				ModelThemeProperties.SetSelectedColorScheme(model, selectedColorScheme);
			}
			
			// Runs after colours and logo are written, so the theme object is created or updated
			// from the values just stored.
			ThemeImportHelper.CreateOrUpdateTheme(model, variant.ThemeObjectName, true);

			// The same list is returned so the completion handler can read the model, mode and
			// variant at their original positions.
			e.Result = argument;
		}

		/// <summary>
		/// Returns the name unchanged if no image has it; otherwise appends the smallest counter
		/// starting at 1 that is free, e.g. "Logo" taken and "Logo1" taken gives "Logo2".
		/// </summary>
		private string GetImageName(KBModel model, string imageName)
		{
			if (Jalnora.Genexus.Common.Objects.Image.Get(model, imageName) == null)
			{
				return imageName;
			}

			int appendNumber = 1;

			// The loop ends only when an unused name is found, querying the model once per
			// candidate.
			while (Jalnora.Genexus.Common.Objects.Image.Get(model, string.Format("{0}{1}", imageName, appendNumber)) != null)
			{
				appendNumber++;
			}

			return string.Format("{0}{1}", imageName, appendNumber);
		}

		/// <summary>
		/// Runs after UpdateTheme_DoWork; checks run in this order because reading e.Result on a
		/// cancelled or failed worker throws.
		/// </summary>
		public void UpdateTheme_DoWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				CommonServices.Output.AddErrorLine(Messages.OperationCancelledByUser);
				return;
			}

			// On failure the output section opened by ChangeInteractionVariant is closed as
			// unsuccessful and no settings are written.
			if (e.Error != null)
			{
				CommonServices.Output.AddErrorLine(e.Error.Message);
				CommonServices.Output.EndSection(Messages.LanviRaInteractionChangeSection, false);
				return;
			}

			List<object> res = e.Result as List<object>;

			KBModel model             = res[0] as KBModel;

			// The unboxing cast requires index 1 to hold a WebFormDefaults value;
			// ChangeInteractionVariant puts selectedWFD there.
			WebFormDefaults selectedWFD = (WebFormDefaults) res[1];

			InteractionVariant variant = res[2] as InteractionVariant;

			// The theme is looked up by the variant's object name; a missing theme throws from
			// this handler rather than reaching e.Error.
			Theme theme = (Theme) Theme.Get(model, variant.ThemeObjectName);

			if (theme == null)
			{
				throw new Exception(string.Format(Messages.ThemeNotFound, variant.ThemeObjectName));
			}

			// The theme reference is created once and shared by all four update steps below.
			ThemeWebReference themeRef = new ThemeWebReference(theme);
			CommonServices.Output.AddLine(string.Format(Messages.ThemeObjectFound, theme.Name));

			WebPanel masterPage = (WebPanel) WebPanel.Get(model, new QualifiedName(variant.MasterPageObjectName));

			if (masterPage == null)
			{
				throw new Exception(string.Format(Messages.MasterPageNotFound, variant.MasterPageObjectName));
			}

			KBObjectReference masterPageRef = new KBObjectReference(masterPage);
			CommonServices.Output.AddLine(string.Format(Messages.MasterPageFound, masterPage.Name));

			// Each step saves its own object: master page, model, designer defaults, then pattern
			// settings.
			UpdateMasterPageTheme(masterPage, themeRef);
			UpdateModelProperties(model, selectedWFD, masterPageRef, themeRef);
			UpdateDesignerSettings(model, selectedWFD, masterPageRef, themeRef, variant);
			UpdatePatternSettings(model, selectedWFD, masterPageRef, themeRef, variant);

			CommonServices.Output.EndSection(Messages.LanviRaInteractionChangeSection, true);

			// The rebuild prompt is shown only after the section is closed as successful.
			ShowUpdateAndRebuildSuggestion(model);
		}

		/// <summary>
		/// A new worker is wired up before the dialog is shown but is started only if the user
		/// answers Yes; otherwise it is discarded.
		/// </summary>
		public void ShowUpdateAndRebuildSuggestion(KBModel model)
		{
			BackgroundWorker updateAndRebuildAsyncWorker = new BackgroundWorker();

			// Index 0 holds the model read by ExecReapplyLanviRaAndRebuildDoWork; the worker
			// itself sits at index 1 and is not read there.
			List<object> argument = new List<object>() { model, updateAndRebuildAsyncWorker };
			updateAndRebuildAsyncWorker.WorkerReportsProgress = true;
			updateAndRebuildAsyncWorker.DoWork += ExecReapplyLanviRaAndRebuildDoWork;
			updateAndRebuildAsyncWorker.RunWorkerCompleted += ExecReapplyLanviRaAndRebuildWorkerCompleted;

			DialogResult res = MessageBox.Show(Messages.LanviRaInteractionChangeReapplyMessageContent, Messages.LanviRaInteractionChangeReapplyMessageTitle, MessageBoxButtons.YesNo);
			
			if (res == DialogResult.Yes)
			{
				updateAndRebuildAsyncWorker.RunWorkerAsync(argument);
			}
		}
		
		/// <summary>
		/// Sets e.Result to true only when no instance failed; the completion handler uses that
		/// flag to decide whether to rebuild.
		/// </summary>
		private void ExecReapplyLanviRaAndRebuildDoWork(object sender, DoWorkEventArgs e)
		{
			KBModel model = ((e.Argument as List<object>)[0]) as KBModel;

			// The scoped cache, created with a size option of 1000, wraps both the instance
			// reapply and the panel update and is disposed when the block exits, including on
			// early return.
			using (ScopedModelObjectCache modelCache = new ScopedModelObjectCache(CacheOptions.LimitSize(1000)))
			{
				LanviRaUpdateInstancesService.ApplyLanviRaInstances(true, model);
				
				BaseCollection<string> failedInstances = new BaseCollection<string>();
				// The package collects the names of instances it could not update into
				// failedInstances instead of throwing for each one.
				Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.UpdatePanelsForAllGenerators(model, failedInstances);

				// Every failed instance name is listed on its own line in the error output before
				// the result is set to false.
				if (failedInstances.Count > 0)
				{
					e.Result = false;

					CommonServices.Output.AddErrorLine(Messages.ApplyingLanviRaToSomeObjectsFailed + Environment.NewLine + string.Join(Environment.NewLine, failedInstances.ToArray()) + Environment.NewLine);
					return;
				}
				e.Result = true;
			}
		}

		/// <summary>
		/// The order matters: e.Result is read only after cancellation and error are excluded,
		/// because reading it in those cases throws.
		/// </summary>
		private void ExecReapplyLanviRaAndRebuildWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				CommonServices.Output.AddWarningLine(Messages.OperationCancelledByUser);

				return;
			}

			if (e.Error != null)
			{
				CommonServices.Output.AddErrorLine(e.Error.Message);
				return;
			}

			// Set to false when any instance failed, so the rebuild is skipped and the listed
			// failures are left for the user.
			if ((bool)e.Result)
			{
				GenexusUIServices.Build.RebuildAll();
			}
		}

		/// <summary>
		/// Entry point: it starts the output section that the completion handler later closes, then
		/// returns at once while the work continues on a background thread.
		/// </summary>
		public void ChangeInteractionVariant(WebFormDefaults selectedWFD, InteractionVariant variant, KBModel model, Dictionary<string, string> selectedColors,  System.Drawing.Image applicationLogo, string logoName, string selectedColorScheme)
		{
            CommonServices.Output.Show("General");
            CommonServices.Output.StartSection(Messages.LanviRaInteractionChangeSection);
            CommonServices.Output.AddLine(string.Format(Messages.LanviRaInteractionChangeSelectedInteraction, variant.Name));

            BackgroundWorker asyncWorker = new BackgroundWorker();
            asyncWorker.WorkerReportsProgress = true;

			// The order of this list is a contract with both handlers; inserting or moving an item
			// shifts every index they read.
			List<object> args = new List<object>() { model, selectedWFD, variant, asyncWorker, selectedColors, applicationLogo, logoName, selectedColorScheme };

            asyncWorker.DoWork += this.UpdateTheme_DoWork;
            asyncWorker.RunWorkerCompleted += this.UpdateTheme_DoWorkCompleted;

            asyncWorker.RunWorkerAsync(args);
        }

        /// <summary>
        /// Points the model's Theme and master page properties at the new objects and sets
        /// mode-dependent defaults: responsive sets the editor property to 0 and WebUX to "SMOOTH",
        /// classic sets the editor to 1 and leaves WebUX unchanged.
        /// </summary>
        private void UpdateModelProperties(KBModel model, WebFormDefaults selectedWFD, KBObjectReference masterPageRef, KBObjectReference themeRef)
        {
            model.SetPropertyValue("Theme", themeRef);
            // The master page property takes a WebPanelReference, so one is built from the generic
            // reference's entity key.
            WebPanelReference masterPageWebRef = new WebPanelReference((EntityKey)masterPageRef.EntityKey);
            model.SetPropertyValue("idMASTER_PAGE", masterPageWebRef);
            if (selectedWFD == WebFormDefaults.ResponsiveWebDesign)
            {
                WebFormDefaultsProperty.Instance.SetValue(model, WebFormDefaults_Enum.ResponsiveWebDesign);
                model.SetPropertyValue("DefaultWebFormEditor", 0);
                model.SetPropertyValue("WebUX", "SMOOTH");
            }
            else
            {
                WebFormDefaultsProperty.Instance.SetValue(model, WebFormDefaults_Enum.PreviousVersionsCompatible);
                model.SetPropertyValue("DefaultWebFormEditor", 1);
            }
            // Marking the model dirty before saving makes sure the property changes are persisted.
            model.Dirty = true;
            model.Save();
        }
    
        private void UpdateMasterPageTheme(KBObject masterPage, ThemeWebReference themeRef)
        {
            // Skips the update entirely when the reference has no entity key, so the master page
            // keeps its current theme.
            if (themeRef != null && themeRef.EntityKey != null)
            {
                masterPage.SetPropertyValue("Theme", themeRef);
                masterPage.Dirty = true;
                masterPage.Save();
                CommonServices.Output.AddLine(Messages.LanviRaInteractionMasterPageUpdated);
            }
        }

        private void UpdateDesignerSettings(KBModel model, WebFormDefaults selectedWFD, KBObjectReference masterPageRef, KBObjectReference themeRef, InteractionVariant variant)
        {
            // The boolean argument is true only for the responsive mode; the variant supplies the
            // default UX interaction string.
            Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.SetDefaultWebGenerationProperties(model, variant.DefaultUXInteraction, themeRef, masterPageRef, selectedWFD == WebFormDefaults.ResponsiveWebDesign);
            CommonServices.Output.AddLine(Messages.LanviRaInteractionPELRETECSettingsUpdated);
            CommonServices.Output.AddLine(Messages.LanviRaInteractionPELRETECSettingsDefaultUXUpdated);
        }

        /// <summary>
        /// Writes the theme and UX defaults to the general settings, re-points the WorkWith and
        /// EntityManager layout panels at the master page, adds HTML layout rules for the classic
        /// mode, and finally resets three settings properties on the model.
        /// </summary>
        private static void UpdatePatternSettings(KBModel model, WebFormDefaults selectedWFD, KBObjectReference masterPageRef, KBObjectReference themeRef, InteractionVariant variant)
        {
            K2BGeneralSettings k2BGeneralSettings = (K2BGeneralSettings)K2BGeneralSettings.GetK2BGeneralSettings(model);
            if (selectedWFD == WebFormDefaults.ResponsiveWebDesign)
            {
                k2BGeneralSettings.SetPropertyValue(ResponsiveWebThemeProperty.Instance.Name, themeRef);
                // Enum.Parse throws if the variant's string does not match a
                // DefaultUXConfiguration member name exactly, leaving the settings unsaved.
                DefaultUXConfiguration result = (DefaultUXConfiguration)Enum.Parse(typeof(DefaultUXConfiguration), variant.DefaultUXInteraction);
                DefaultUxConfigurationProperty.Instance.SetValue(k2BGeneralSettings, result);
            }
            else
            {
                // The classic mode clears the UX configuration back to its default and sets the
                // plain Theme property instead of the responsive theme property.
                k2BGeneralSettings.ResetProperty("DefaultUXConfiguration");
                k2BGeneralSettings.SetPropertyValue("Theme", themeRef);
            }
            k2BGeneralSettings.Dirty = true;
            k2BGeneralSettings.Save();
            CommonServices.Output.AddLine(Messages.LanviRaInteractionGeneralSettingsThemeUpdated);
            CommonServices.Output.AddLine(Messages.LanviRaInteractionGeneralSettingsDefaultUXUpdated);

            // The layout panels are found through the first "//Layout" element of the pattern
            // settings; if there is none, the whole layout step is skipped.
            PatternSettings patternSettings = (PatternSettings)K2BPattern.EntityServices.Instance.Get(model);
            PatternInstanceElement patternInstanceElement = (PatternInstanceElement)patternSettings.PatternPart.SelectSingleElement("//Layout");

            if (patternInstanceElement != null)
            {
                CommonServices.Output.AddLine(Messages.LanviRaInteractionESSettingsUpdated);

                if (selectedWFD == WebFormDefaults.ResponsiveWebDesign)
                {
                    // Responsive mode uses the Responsive* layout attributes; classic mode below
                    // uses WorkWithLayout and EntityManagerLayout, and both casts expect web
                    // panels.
                    WebPanel workWithLayoutMasterPage = (WebPanel)patternInstanceElement.Attributes["ResponsiveWorkWithLayout"];
                    WebPanel entityManagerLayoutMasterPage = (WebPanel)patternInstanceElement.Attributes["ResponsiveEntityManagerLayout"];

                    // A null master page reference clears the layout panels' MasterPage with an
                    // empty reference instead of leaving the old value.
                    if (masterPageRef != null)
                    {
                        workWithLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference((EntityKey)masterPageRef.EntityKey));
                        entityManagerLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference((EntityKey)masterPageRef.EntityKey));
                    }
                    else
                    {
                        workWithLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference());
                        entityManagerLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference());
                    }
                    workWithLayoutMasterPage.Save();
                    entityManagerLayoutMasterPage.Save();
                    CommonServices.Output.AddLine(string.Format(Messages.LanviRaInteractionResponsiveLayoutMasterPageUpdated, workWithLayoutMasterPage.Name, entityManagerLayoutMasterPage.Name));
                }
                else
                {
                    // The pattern settings are saved only when the helper reports that rules were
                    // added, so nothing is saved when nothing changed.
                    if (ThemeImportHelper.AddLayoutRulesToUIHtmlTheme(model, patternInstanceElement))
                    {
                        patternSettings.Dirty = true;
                        patternSettings.Save();
                        CommonServices.Output.AddLine(Messages.LanviRaInteractionUpdatingLayoutRulesForHTMLUI);
                    }

                    WebPanel workWithLayoutMasterPage = (WebPanel)patternInstanceElement.Attributes["WorkWithLayout"];
                    WebPanel entityManagerLayoutMasterPage = (WebPanel)patternInstanceElement.Attributes["EntityManagerLayout"];

                    if (masterPageRef != null)
                    {
                        workWithLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference((EntityKey)masterPageRef.EntityKey));
                        entityManagerLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference((EntityKey)masterPageRef.EntityKey));
                    }
                    else
                    {
                        workWithLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference());
                        entityManagerLayoutMasterPage.SetPropertyValue("MasterPage", new WebPanelReference());
                    }
                    workWithLayoutMasterPage.Save();
                    entityManagerLayoutMasterPage.Save();
                    CommonServices.Output.AddLine(string.Format(Messages.LanviRaInteractionHTMLLayoutMasterPageUpdated, workWithLayoutMasterPage.Name, entityManagerLayoutMasterPage.Name));
                }
            }

            // The prompt pattern's layout rules are updated only for the classic HTML mode.
            if (selectedWFD == WebFormDefaults.ClassicHTML)
            {
                UpdateRaltaVioLayoutRules(model);
                CommonServices.Output.AddLine(Messages.LanviRaInteractionUpdatingLayoutRulesForHTMLUIPrompt);
            }

            // These three resets run for both modes, after all other settings have been written.
            model.ResetProperty("GarroTix:Settings");
            model.ResetProperty("RaltaVio:Settings");
            model.ResetProperty("ValriRex:Settings");
        }
        
        /// <summary>
        /// Same rule-adding step as the classic branch above, but applied to the Prompt pattern's
        /// settings using the RaltaVio variant of the helper.
        /// </summary>
        private static void UpdateRaltaVioLayoutRules(KBModel model)
        {
            PatternSettings patternSettings = (PatternSettings)K2BPattern.Prompt.Instance.Get(model);

            PatternInstanceElement patternInstanceElement = (PatternInstanceElement)patternSettings.PatternPart.SelectSingleElement("//Layout");
            // With no Layout element nothing is changed or saved.
            if (patternInstanceElement != null)
            {
                if (ThemeImportHelper.AddLayoutRulesToUIHtmlThemeRaltaVio(model, patternInstanceElement))
                {
                    patternSettings.Dirty = true;
                    patternSettings.Save();
                }
            }
        }
    }
}
