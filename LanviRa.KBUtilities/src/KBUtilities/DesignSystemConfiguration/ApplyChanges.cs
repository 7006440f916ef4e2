/*
 * Applies the choices from a design-system wizard to a knowledge-base model. Do works through the
 * steps in order: it refreshes the theme and its resources, then saves edited images, sets the
 * default theme, and rewrites the style's colors and classes. Next it imports, trims and saves a
 * master page, updates layout and pattern settings, and finally stores the wizard's selections in
 * DesignSystemCfgSettings. The local success flag is combined with SELDAZOOutput.Success at
 * checkpoints, and later steps depend on it. Background hands the same two arguments to Do through
 * a Threading subclass, and UpdateImageReferences rewrites image nodes in the master page's web
 * form.
 */
using static LanviRa.Utils.Settings;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.KBUtilities;
using LanviRa.Resources;
using LanviRa.Utils.ThemesManagement;
using Messages = LanviRa.Resources.Messages;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.ThemesManagment;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework.Exceptions;
using static LanviRa.Utils.Settings;
using Context = LanviRa.Utils.Context;
using Image = Artech.Genexus.Common.Objects.Image;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    /// <summary>
    /// Stateless entry points: all state lives in the wizard result, the model, Context and the
    /// settings singletons.
    /// </summary>
    public static class ApplyChanges
    {
        /// <summary>
        /// Returns the combined SELDAZOOutput success flag. Output messages, not exceptions, report
        /// most failures. An exception thrown outside the two guarded calls still escapes to the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Do(DscWizardResult WizardResult, KBModel model)
        {
            // Holds this method's own checkpoint results. It is combined with the shared output
            // flag using the non-short-circuit &, so both sides are always evaluated.
            bool success = true;

			SELDAZOOutput.Clear(SELDAZOOutput.DefaultWindow);
			
			SELDAZOOutput.StartSection("Applying changes to the design system");

			// A read-only version changes nothing. The message is a plain Message rather than an
			// Error, so the returned value is whatever SELDAZOOutput.Success already holds at this
			// point.
			if (Context.IsReadOnly)
			{
				SELDAZOOutput.Message("Current version is read only. Please select an updatable version in the Versions toolwindow.");
				SELDAZOOutput.Success = SELDAZOOutput.Success & success;
				return SELDAZOOutput.Success;
			}

			KBObject activeColorScheme = null;
			StyleObject styleObj = null;
			ThemeWebReference colorSchemeRef = null;
			List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement> sizableElementsToApply;

			// The theme is imported and its resources checked before GetKBObject looks the style
			// up by name, so the lookup sees the updated object.
			ThemeImportHelper.UpdateTheme(model, Definitions.GetTheme(WizardResult.ActualStyleName), true, WizardResult.ResetStyle);
			BasicObjectsManagment.CheckAndUpdateAllResources(model, WizardResult.ActualStyleType, WizardResult.ActualStyleName);

			// The same KB object backs both the web reference, used for the theme properties, and
			// the StyleObject wrapper, used for colors and classes.
			activeColorScheme = StyleObject.GetKBObject(model, WizardResult.ActualStyleName);
			colorSchemeRef = new ThemeWebReference(activeColorScheme);
			styleObj = new StyleObject(activeColorScheme);

			// Only images whose variant for the active style is marked Dirty are saved, so
			// untouched images are not rewritten.
			foreach (StaticImage staticImage in WizardResult.Images)
			{
				if (staticImage.ImageForStyle(activeColorScheme).Dirty)
				{
					SELDAZOOutput.Message("Updating image " + staticImage.Name);
					staticImage.Save();
				}
			}

			// Setting the default theme also resets two web-form properties to their enum
			// defaults. Each one is written only when it differs from the default, and the version
			// is saved once after all three changes.
			if (WizardResult.SetDefaultTheme)
			{
				SELDAZOOutput.Message("Style " + WizardResult.ActualStyleName + " set as \"" + LanviRa.Utils.PropertiesDefinition.ThemeProperty.Instance.DisplayName + "\".");
				LanviRa.Utils.PropertiesDefinition.ThemeProperty.Instance.SetValue(Context.ActiveVersion, colorSchemeRef);

				if (LanviRa.Utils.PropertiesDefinition.DefaultWebFormEditorProperty.Instance.GetValue(Context.ActiveVersion) != default(Artech.Genexus.Common.Properties.MODEL.DefaultWebFormEditor_Enum))
					LanviRa.Utils.PropertiesDefinition.DefaultWebFormEditorProperty.Instance.SetValue(Context.ActiveVersion, default(Artech.Genexus.Common.Properties.MODEL.DefaultWebFormEditor_Enum));

				if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.Instance.GetValue(Context.ActiveVersion) != default(Artech.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum))
					LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.Instance.SetValue(Context.ActiveVersion, default(Artech.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum));

				Context.ActiveVersion.Save();
			}

			// Drops stored sizes whose NeedsToBeSaved is false before LoadThemeSettings reloads
			// them from the wizard's selection.
			foreach (LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement sizableElement in DesignSystemCfgSettings.Instance.SelectedSizes.Where(x => !x.NeedsToBeSaved))
			{
				DesignSystemCfgSettings.Instance.RemoveSelectedSize(sizableElement);
			}

			DesignSystemCfgSettings.LoadThemeSettings(WizardResult.SelectedSizes, true);

			styleObj.UpdateColors(WizardResult.SelectedColorSchemeColors, WizardResult.ResetStyle);
			styleObj.UpdateImagesColor(WizardResult.ColoredImages, WizardResult.SelectedColorSchemeColors);

			sizableElementsToApply = new List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement>();
			// With ResetStyle and a non-null DscSettings size list, the sizes saved in the wizard
			// settings are applied. Otherwise the Instance sizes reloaded just above are used. The
			// ?. handles a null DscSettings.
			if (WizardResult.ResetStyle && WizardResult.DscSettings?.SelectedSizes != null)
				sizableElementsToApply.AddRange(WizardResult.DscSettings.SelectedSizes);
			else
				sizableElementsToApply.AddRange(DesignSystemCfgSettings.Instance.SelectedSizes);

			styleObj.UpdateClasses(sizableElementsToApply, WizardResult.ResetStyle);
			styleObj.Save();

			// The page found under the output name decides the path: none creates a new page, an
			// existing one with OverwriteMasterPage is overwritten, and anything else is kept.
			WebPanel webMasterPage = WebPanel.Get(model, new QualifiedName(WizardResult.OutMasterPageName));
			bool importMasterPage = true;

			if (webMasterPage == null)
			{
				SELDAZOOutput.Message("Creating master page " + WizardResult.OutMasterPageName + ".");
				webMasterPage = new WebPanel(model);
			}
			else if (WizardResult.OverwriteMasterPage)
			{
				SELDAZOOutput.Message("Overwriting master page " + WizardResult.OutMasterPageName + ".");
			}
			else
			{
				// The page is kept and only a warning is issued, so success is unchanged. A later
				// SetDefaultMasterPage can therefore still point to this existing page.
				SELDAZOOutput.Warning(string.Format(Messages.WebMasterPageNotOverwrittenByDSC, WizardResult.OutMasterPageName));
				importMasterPage = false;
			}

			if (importMasterPage)
			{
				try
				{
					// Imports the XML of the selected master-page item into webMasterPage. If a
					// UdmException occurs, the import is retried with AllowCreateParentObjects
					// turned off.
					ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(WizardResult.SelectedMasterPageItem.Name).OuterXml, ImportExport.DefaultImportOptions, webMasterPage);
				}
				catch (UdmException)
				{
					ImportOptions importOptions = ImportExport.DefaultImportOptions;
					importOptions.AllowCreateParentObjects = false;
					ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(WizardResult.SelectedMasterPageItem.Name).OuterXml, importOptions, webMasterPage);
				}
				// The import reports through SELDAZOOutput, so its Success flag decides whether the
				// page is finished and saved.
				success = SELDAZOOutput.Success & success;

				if (success)
				{
					LanviRa.Utils.PropertiesDefinition.WebPanelTypeProperty.Instance.SetValue(webMasterPage, default(Artech.Genexus.Common.Properties.WBP.Type_Enum));
					LanviRa.Utils.PropertiesDefinition.ThemeProperty.Instance.SetValue(webMasterPage, colorSchemeRef);
					// Name and description are assigned after the import, so the values from the
					// imported XML do not remain.
					webMasterPage.Name = WizardResult.OutMasterPageName;
					webMasterPage.Description = WizardResult.OutMasterPageDescription;

					// The form content is parsed, controls not chosen in MasterPageItemValues are
					// removed, image references are rewritten, and the result is serialized back
					// into EditableContent.
					XmlDocument newWebMasterPageDoc = new XmlDocument();
					newWebMasterPageDoc.LoadXml(webMasterPage.WebForm.EditableContent);
					Helpers.RemoveUnusedControls(WizardResult.MasterPageItemValues, newWebMasterPageDoc);

					webMasterPage.WebForm.EditableContent = UpdateImageReferences(newWebMasterPageDoc, model);
					webMasterPage.Events.Source = Helpers.RemoveUnusedEventsCode(WizardResult.MasterPageItemValues, styleObj, webMasterPage.Events.Source);
					LanviRa.Utils.Variables.RemoveUnused(webMasterPage.Variables);

					// Validation failures on save are reported as output messages instead of being
					// thrown, and the next line folds them into success.
					try
					{
						webMasterPage.Save();
					}
					catch (ValidationException vex)
					{
						SELDAZOOutput.Messages(vex.Messages);
					}
					success = SELDAZOOutput.Success & success;
				}
			}

			WebPanelDesignerSettings designerSettings = WebPanelDesignerSettings.Get(model);
			// The default master page is set only when every earlier checkpoint succeeded. It is
			// written to both the environment model and the active version, each saved separately,
			// and also to the designer settings and the basic layouts.
			if (success && WizardResult.SetDefaultMasterPage)
			{
				SELDAZOOutput.Message(string.Format(Messages.MasterPageSetAsDefaultForEnvironment, WizardResult.OutMasterPageName, LanviRa.Utils.PropertiesDefinition.MasterPageEnvironmentProperty.Instance.DisplayName, Context.ActiveEnvironment.Model.Name));

				WebPanelReference masterPageReference = new WebPanelReference(webMasterPage);
				LanviRa.Utils.PropertiesDefinition.MasterPageEnvironmentProperty.Instance.SetValue(Context.ActiveEnvironment.Model, masterPageReference);
				Context.ActiveEnvironment.Model.Save();
				LanviRa.Utils.PropertiesDefinition.MasterPageEnvironmentProperty.Instance.SetValue(Context.ActiveVersion, masterPageReference);
				Context.ActiveVersion.Save();

				designerSettings.MasterPage = new KBObjectReference(webMasterPage);
				LanviRa.Utils.DesignSystemCfg.Utils.UpdateBasicLayoutsMasterPage(Definitions.GetTheme(WizardResult.ActualStyleName).Xpz, model, masterPageReference);
			}

			SELDAZOGeneralSettings.DefaultUXConfiguration = (LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration)WizardResult.DefaultUX;
			LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, colorSchemeRef);
			designerSettings.ResponsiveTheme = colorSchemeRef;

			// The | operator means SetLayoutPropertyValue runs for every layout object. For
			// example, results of true then false leave layoutsChanged true without skipping the
			// second call.
			bool layoutsChanged = false;
			foreach (WebLayout webLayout in WizardResult.SelectedWebLayoutSet.WebLayouts)
			{
				WebPanel layoutObject = WizardResult.SelectedWebLayoutSet.GetLayoutObject(model, webLayout);
				if (layoutObject != null)
					layoutsChanged = PropertyHelpers.SetLayoutPropertyValue(layoutObject) | layoutsChanged;
			}
			SELDAZOGeneralSettings.Instance.Save();

		   // GarroTix settings are saved when a layout changed or when any changed layout item
		   // implements its settings-element interface.
		   if (layoutsChanged || WizardResult.LayoutItemsDefinition.Any(x => x.Changed && x.OfType(typeof(IGarroTixSettingsElement))))
		   {
		       GarroTixSettings.Get(model).Save(model);
		   }

		   // RaltaVio settings are saved only when a changed layout item implements its
		   // settings-element interface. Layout changes alone do not trigger this save.
		   if (WizardResult.LayoutItemsDefinition.Any(x => x.Changed && x.OfType(typeof(IRaltaVioSettingsElement))))
		   {
		       RaltaVioSettings.Get(model).Save(model);
		   }

			// Designer settings are saved only if something above, such as MasterPage or
			// ResponsiveTheme, marked them Dirty.
			if (designerSettings.Dirty)
				designerSettings.Save();

            DesignSystemCfgSettings.Instance.SelectedThemeName = WizardResult.SelectedThemeName;
            DesignSystemCfgSettings.Instance.ActualThemeName = WizardResult.ActualStyleName;
			DesignSystemCfgSettings.Instance.SelectedMasterPageName = WizardResult.SelectedMasterPageItem.Name;
            // A new list is created, so the stored defaults do not share the wizard's list
            // instance.
            DesignSystemCfgSettings.Instance.MasterPageDefaults = new List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue>(WizardResult.MasterPageItemValues);

            if (DesignSystemCfgSettings.Instance.LayoutElements == null)
            {
                DesignSystemCfgSettings.Instance.LayoutElements = new List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.LayoutItem>();
            }

            // FindAll returns a separate list, so removing items from LayoutElements inside this
            // loop does not disturb the enumeration.
            foreach (var elem in DesignSystemCfgSettings.Instance.LayoutElements.FindAll(x=>!x.NeedsToBeSaved))
            {
                DesignSystemCfgSettings.Instance.LayoutElements.Remove(elem);
            }

            // Changed items are upserted by name. An item named "X" with no stored entry gets a
            // new LayoutItem, and its default option value is then set from ValueAsString.
            foreach (var item in WizardResult.LayoutItemsDefinition.Where(x => x.Changed))
            {
                LanviRa.Utils.Settings.DesignSystemConfigurationWizard.LayoutItem patternElem = DesignSystemCfgSettings.Instance.LayoutElements.Find(x => x.Name == item.Name);
                if (patternElem == null)
                {
                    patternElem = new LanviRa.Utils.Settings.DesignSystemConfigurationWizard.LayoutItem{Name = item.Name};
                    DesignSystemCfgSettings.Instance.LayoutElements.Add(patternElem);
                }
                patternElem.DefaultOptionValue().Value = item.ValueAsString;
            }

            DesignSystemCfgSettings.Instance.ColorScheme.Name = WizardResult.SelectedColorSchemeName;
            // Only colors flagged NeedsToBeSaved are stored, and each is stored as a clone made by
            // CloneToSave.
            DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(
				WizardResult.SelectedColorSchemeColors.Values.Where(x => x.NeedsToBeSaved).Select(x=> x.CloneToSave()));

			DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription = WizardResult.SelectedWebLayoutSet.Description;

            DesignSystemCfgSettings.Instance.OutputMasterPageName = WizardResult.OutMasterPageName;
            DesignSystemCfgSettings.Instance.OutputMasterPageDescription = WizardResult.OutMasterPageDescription;
            DesignSystemCfgSettings.Instance.OverwriteMasterPage = WizardResult.OverwriteMasterPage;
            DesignSystemCfgSettings.Instance.SetDefaultMasterPage = WizardResult.SetDefaultMasterPage;
            DesignSystemCfgSettings.Instance.SetDefaultTheme = WizardResult.SetDefaultTheme;

			// SavedSizes keeps only sizes with at least one non-default option value. A size whose
			// options are all default is left out.
			DesignSystemCfgSettings.Instance.SavedSizes = new List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement>(DesignSystemCfgSettings.Instance.SelectedSizes.Where(x => x.CfgProperty.OptionValues.Any(y=>!y.IsDefault)));
            DesignSystemCfgSettings.Save();

			// The final value folds this method's checkpoints into the shared flag that callers
			// read.
			SELDAZOOutput.Success = SELDAZOOutput.Success & success;

            return SELDAZOOutput.Success;
        }

        /// <summary>
        /// Runs Do on a background thread; the design-system wizard calls it when it closes.
        /// </summary>
        public static bool Background(DscWizardResult WizardResult, KBModel model)
        {
            // The argument order here must match the casts in BackgroundTask.Task. The result is
            // whatever Enqueue returns.
            return new BackgroundTask { FeedbackDialogText = "Applying changes to the design system" }.Enqueue(WizardResult, model);
        }

        private class BackgroundTask : Threading
        {
            /// <summary>
            /// parameters[0] must be the DscWizardResult and parameters[1] the KBModel; any other
            /// order fails at the casts.
            /// </summary>
            public override bool Task(params object[] parameters)
            {
                return Do((DscWizardResult)parameters[0], (KBModel)parameters[1]);
            }
        }

        /// <summary>
        /// Returns the whole document serialized again, including nodes left unchanged. A missing
        /// image is reported as an output Error, and that node is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UpdateImageReferences(XmlDocument webFormDocument, KBModel model)
        {
			// Selects image elements anywhere in the form that carry both a controlName and a
			// class attribute.
			foreach (XmlNode imageNode in webFormDocument.SelectNodes("//image[@controlName and @class]"))
			{
				string controlName = imageNode.Attributes["controlName"].Value;
				string className = imageNode.Attributes["class"].Value;
				string fileName = LanviRaPreviewProvider.PreviewStaticMaps.GetImageFileName(controlName, className);
				// A node with no mapped file name, or whose file name resolves to no image object
				// name, is left untouched.
				if (fileName == null)
					continue;

				string imageKey;
				string imageName;
				if (!LanviRaPreviewProvider.GetImageObjectNameByFileName(fileName, out imageKey, out imageName))
					continue;

				// The attribute is created before the image lookup, but it is appended only when
				// the image exists.
				XmlAttribute imageAttribute = imageNode.OwnerDocument.CreateAttribute("image");
				Image image = Image.Get(model, imageName);
				if (image == null)
				{
					SELDAZOOutput.Error("Image " + imageName + ", referenced by control '" + controlName + "', does not exist.");
					continue;
				}

				// The attribute value is the image's KBObjectNameKey in string form.
				imageAttribute.Value = new KBObjectNameKey(image).ToString();
				imageNode.Attributes.Append(imageAttribute);
			}

			return webFormDocument.OuterXml;
        }
    }
}
