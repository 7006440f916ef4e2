/*
 * Applies the choices from the design system configuration wizard to the knowledge base in one
 * background task. In order, it saves edited images, optionally makes the theme the version
 * default, recolors and resizes theme classes, and creates or overwrites a master page from a
 * stored template. It then assigns the chosen web layouts to generator settings and records the
 * selections in DesignSystemCfgSettings. The local success flag only turns false by folding in
 * SELDAZOOutput.Success, and it gates only the master page steps. The settings steps after them
 * run whatever the outcome.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Udm.Framework.Exceptions;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Linq;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.KBUtilities;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.Common.Entities;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class ApplyChanges : Threading
	{
		/// <summary>
		/// Expects exactly three parameters in this order: the wizard result, the master page
		/// description and the preview provider. The first is cast directly; the other two use as.
		/// </summary>
		public override bool Task(params object[] parameters)
		{
			DSCwizard.DscWizardResult result = (DSCwizard.DscWizardResult)parameters[0];
			MasterPageDescription description = parameters[1] as MasterPageDescription;
			LanviRaPreviewProvider provider = parameters[2] as LanviRaPreviewProvider;
			KBModel model = (KBModel)Context.Model;

			bool success = true;

			SELDAZOOutput.Clear("General");
			SELDAZOOutput.StartSection(FeedbackDialogText);

			// A read-only version returns before anything is touched. Since success is still true
			// here, the returned value is just the current SELDAZOOutput.Success.
			if (Context.IsReadOnly)
			{
				SELDAZOOutput.Message("Current version is read only. Please select an updatable version in the Versions toolwindow.");
				SELDAZOOutput.Success = SELDAZOOutput.Success & success;
				return SELDAZOOutput.Success;
			}

			BasicObjectsManagment.CheckAndUpdateWebPanelDesignerResources(model, result.SelectedThemeItem.Value.Name);
			BasicObjectsManagment.CheckAndUpdateK2BESResources(model);

			// The theme is looked up by the provider's qualified name, not by the selected theme
			// item. This one reference is reused for the version, the master page and the
			// responsive theme settings.
			Theme environmentTheme = Theme.Get(model, provider.ThemeQualifiedName);
			KBObjectReference themeReference = new KBObjectReference(environmentTheme);

			foreach (StaticImage image in result.Images)
			{
				// Only images whose Image is flagged Dirty are saved, so unchanged images cause no
				// writes.
				if (image.Image.Dirty)
				{
					SELDAZOOutput.Message("Updating image " + image.Name);
					image.Save();
				}
			}

			//Apply changes in Theme configuration
			if (success && result.SetDefaultTheme)
			{
				// Besides setting the theme, the default web form editor and web form defaults are
				// reset to their enum defaults. Each is written only if it differs, and the
				// version is saved once at the end.
				SELDAZOOutput.Message("Theme " + result.SelectedThemeItem.Value.Name + " set as \"" + ThemeProperty.Instance.DisplayName + "\".");
				ThemeProperty.Instance.SetValue(Context.ActiveVersion, themeReference);
				if (DefaultWebFormEditorProperty.Instance.GetValue(Context.ActiveVersion) != default(Jalnora.Genexus.Common.Properties.MODEL.DefaultWebFormEditor_Enum))
				{
					DefaultWebFormEditorProperty.Instance.SetValue(Context.ActiveVersion, default(Jalnora.Genexus.Common.Properties.MODEL.DefaultWebFormEditor_Enum));
				}
				if (WebFormDefaultsProperty.Instance.GetValue(Context.ActiveVersion) != default(Jalnora.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum))
				{
					WebFormDefaultsProperty.Instance.SetValue(Context.ActiveVersion, default(Jalnora.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum));
				}
				Context.ActiveVersion.Save();
			}

			// Colors are pushed into the theme only when a color map was chosen; otherwise the
			// theme's colors stay as they are.
			if (result.SelectedColorSchemeColors != null)
			{
				Jalnora.SELDAZO.Common.DesignSystemCfg.Utils.UpdateThemeColors(result.SelectedColorSchemeColors, environmentTheme, result.SelectedThemeItem.Value.Images, model);
			}

			// Each property tuple of a sizable item yields one element for the item's class plus
			// one per synched class, all with the same values. For example, 2 tuples and 3 synched
			// classes give 2 × (1 + 3) = 8 elements. Item2 is the property name, Item3 the old
			// value and Item4 the new one.
			List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement> sizableElements = new List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement>();
			foreach (Jalnora.SELDAZO.Common.DesignSystemCfg.SizableItem sizableItem in result.SelectedSizes)
			{
				foreach (var propsTuple in sizableItem.CfgProperty.PropertiesToSet)
				{
					sizableElements.Add(new LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement()
					{
						ClassName = sizableItem.ClassName,
						ClassPropertyName = propsTuple.Item2,
						Value = propsTuple.Item4,
						OldValue = propsTuple.Item3
					});
					foreach (Jalnora.SELDAZO.Common.DesignSystemCfg.SynchedClass syncedClass in sizableItem.SynchedClasses)
					{
						sizableElements.Add(new LanviRa.Utils.Settings.DesignSystemConfigurationWizard.SizableElement()
						{
							ClassName = syncedClass.Name,
							ClassPropertyName = propsTuple.Item2,
							Value = propsTuple.Item4,
							OldValue = propsTuple.Item3
						});
					}
				}
			}
			// The theme is saved only when UpdateThemeClasses reports a change. Both the styles
			// part and the theme itself are marked dirty before the save.
			if (ThemeImportHelper.UpdateThemeClasses(sizableElements, environmentTheme))
			{
				environmentTheme.ThemeStyles.Dirty = true;
				environmentTheme.Dirty = true;
				environmentTheme.Save();
			}

			if (success)
			{
				WebPanel masterPage = WebPanel.Get(model, new QualifiedName(result.OutMasterPageName));
				// An existing master page is left alone unless OverwriteMasterPage is set. When
				// none exists, a new WebPanel is created and filled by the import.
				if (masterPage == null || result.OverwriteMasterPage)
				{
					if (masterPage == null)
					{
						SELDAZOOutput.Message("Creating master page " + result.OutMasterPageName + ".");
						masterPage = new WebPanel(model);
					}
					else
					{
						SELDAZOOutput.Message("Overwriting master page " + result.OutMasterPageName + ".");
					}

					try
					{
						LanviRa.Utils.ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(result.SelectedMasterPageItem.Value.Name).OuterXml, LanviRa.Utils.ImportExport.DefaultImportOptions, masterPage);
					}
					catch (UdmException)
					{
						// The retry after a UdmException imports the same template XML with
						// AllowCreateParentObjects turned off.
						ImportOptions importOptions = LanviRa.Utils.ImportExport.DefaultImportOptions;
						importOptions.AllowCreateParentObjects = false;
						LanviRa.Utils.ImportExport.ImportInObject(Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(result.SelectedMasterPageItem.Value.Name).OuterXml, importOptions, masterPage);
					}
					// Errors reported to the output during import make success false, which skips
					// the post-processing and the default master page step.
					success = SELDAZOOutput.Success & success;

					if (success)
					{
						// Type, theme, name and description are set after the import, so they take
						// the wizard's values rather than whatever the template carried.
						WebPanelTypeProperty.Instance.SetValue(masterPage, default(Jalnora.Genexus.Common.Properties.WBP.Type_Enum));
						ThemeProperty.Instance.SetValue(masterPage, themeReference);
						masterPage.Name = result.OutMasterPageName;
						masterPage.Description = result.OutMasterPageDescription;

						// The imported web form is parsed as XML, pruned of controls the
						// description marks unused, and given image references rewritten by the
						// provider. Event code and variables are then pruned the same way.
						XmlDocument webForm = new XmlDocument();
						webForm.LoadXml(masterPage.WebForm.EditableContent);
						description.RemoveUnusedControls(webForm);
						masterPage.WebForm.EditableContent = provider.UpdateImageReferences(webForm);
						masterPage.Events.Source = description.RemoveUnusedEventCode(masterPage.Events.Source);
						LanviRa.Utils.Variables.RemoveUnused(masterPage.Variables);

						// Validation errors on save are written to the output instead of
						// propagating. Success then picks them up through SELDAZOOutput.Success.
						try
						{
							masterPage.Save();
						}
						catch (ValidationException ex)
						{
							SELDAZOOutput.Messages(ex.Output);
						}
						success = SELDAZOOutput.Success & success;
					}
				}

				// The same reference is set on the active environment's model and on the active
				// version, each saved separately, and then passed to the basic layouts. When the
				// page existed and was not overwritten, it is that existing page.
				if (success && result.SetDefaultMasterPage)
				{
					SELDAZOOutput.Message(string.Format(Messages.MasterPageSetAsDefaultForEnvironment, result.OutMasterPageName, MasterPageEnvironmentProperty.Instance.DisplayName, Context.ActiveEnvironment.Model.Name));
					WebPanelReference masterPageReference = new WebPanelReference(masterPage);
					MasterPageEnvironmentProperty.Instance.SetValue(Context.ActiveEnvironment.Model, masterPageReference);
					Context.ActiveEnvironment.Model.Save();
					MasterPageEnvironmentProperty.Instance.SetValue(Context.ActiveVersion, masterPageReference);
					Context.ActiveVersion.Save();
					Jalnora.SELDAZO.Common.DesignSystemCfg.Utils.UpdateBasicLayoutsMasterPage(result.SelectedThemeItem.Value.Name, model, masterPageReference);
				}
			}

			// From here on the steps run even when the master page steps failed.
			SELDAZOGeneralSettings.DefaultUXConfiguration = result.SelectedThemeItem.Value.DefaultUX;
			ResponsiveWebThemeProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, themeReference);
			WebPanelDesignerSettings.Instance.ResponsiveTheme = themeReference;

			LanviRa.Utils.Constants.LayoutType_Enum layoutType;
			// Each layout named in the selected set is looked up by name. Missing ones produce a
			// warning and are skipped, and the rest are routed by their LanviRa_LayoutType
			// property.
			foreach (Jalnora.SELDAZO.Common.DesignSystemCfg.WebLayout layout in result.SelectedWebLayoutSet.Value.WebLayouts)
			{
				WebPanel lay = WebPanel.Get(model, new QualifiedName(layout.Name));
				if (lay == null)
				{
					SELDAZOOutput.Warning("Web Layout '" + layout.Name + "' referenced by '" + DesignSystemCfg.DesignSystemCfgXmlName + "' does not exist.");
					continue;
				}
				layoutType = lay.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");
				switch (layoutType)
				{
					case LanviRa.Utils.Constants.LayoutType_Enum.Masterpage:
						GarroTixSettings.Instance.Layout.ResponsiveGeneralLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.Work_with:
						GarroTixSettings.Instance.Layout.ResponsiveWorkWithLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.View:
						// View layouts are split by whether their form has a textblock named
						// ComponentsSection, which selects the component-defined entity manager
						// slot.
						if (lay.WebForm.Document.SelectSingleNode("//textblock[@controlName='ComponentsSection']") == null)
							GarroTixSettings.Instance.Layout.ResponsiveEntityManagerLayout = lay;
						else
							GarroTixSettings.Instance.Layout.ResponsiveComponentDefinedEntityManagerLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.Prompt:
						RaltaVioSettings.Instance.Layout.ResponsivePromptLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.Work_with_W_SubLevels:
						GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.Subtype_Groups_WorkWith:
						GarroTixSettings.Instance.Layout.ResponsiveWorkWithTwoPaneLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.SubLevel_Grids_TwoPane:
						GarroTixSettings.Instance.Layout.ResponsiveSubWorkWithTwoPaneLayout = lay;
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.Masterpage_with_Sidebar:
						// The two designer layout slots store KBObjectReference wrappers, while
						// the generator settings store the WebPanel directly.
						WebPanelDesignerSettings.Instance.LayoutObject = new KBObjectReference(lay);
						break;
					case LanviRa.Utils.Constants.LayoutType_Enum.WizardMainPage:
						WebPanelDesignerSettings.Instance.WizardMainLayoutObject = new KBObjectReference(lay);
						break;

					// An unrecognized layout type only warns; no setting is changed for it.
					default:
						SELDAZOOutput.Warning("Do not know what to do with Web Layout '" + layout.Name + "' referenced by '" + DesignSystemCfg.DesignSystemCfgXmlName + "'.");
						break;
				}
			}
			// All four settings objects are saved once after the loop, so every layout assignment
			// above is persisted together.
			SELDAZOGeneralSettings.Instance.Save();
			GarroTixSettings.Save();
			WebPanelDesignerSettings.Save();
			RaltaVioSettings.Save();

			DesignSystemCfgSettings.Instance.SelectedThemeName = result.SelectedThemeItem.Value.Name;
			DesignSystemCfgSettings.Instance.SelectedMasterPageName = result.SelectedMasterPageItem.Value.Name;
			DesignSystemCfgSettings.Instance.MasterPageDefaults = new List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageElement>(result.MasterPageDefaults);
			// Only elements whose Changed is true are kept, so unchanged sizes are not recorded.
			DesignSystemCfgSettings.Instance.SelectedSizes = sizableElements.FindAll(x => x.Changed);
			DesignSystemCfgSettings.Instance.ColorScheme.Name = result.SelectedColorSchemeName.Value;
			// ChangedColors keeps its previous value when no color map was chosen. Otherwise it
			// holds only the changed colors, with the selected color passed twice to HtmlColorMap.
			if (result.SelectedColorSchemeColors != null)
			{
				DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(from x in result.SelectedColorSchemeColors.Values
																								where x.Changed == true
																								select new HtmlColorMap(x.Name, x.DefaultHtmlColor, x.SelectedHtmlColor, x.SelectedHtmlColor));
			}
			DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription = result.SelectedWebLayoutSet.Value.Description;
			DesignSystemCfgSettings.Instance.OutputMasterPageName = result.OutMasterPageName;
			DesignSystemCfgSettings.Instance.OutputMasterPageDescription = result.OutMasterPageDescription;
			DesignSystemCfgSettings.Instance.OverwriteMasterPage = result.OverwriteMasterPage;
			DesignSystemCfgSettings.Instance.SetDefaultMasterPage = result.SetDefaultMasterPage;
			DesignSystemCfgSettings.Instance.SetDefaultTheme = result.SetDefaultTheme;
			DesignSystemCfgSettings.Save();

			// The provider's theme cache is cleared after every save, so later previews read the
			// theme as stored now.
			provider.ClearThemeCache();

			// The returned result combines the output's state with the master page outcome.
			SELDAZOOutput.Success = SELDAZOOutput.Success & success;
			return SELDAZOOutput.Success;
		}
	}
}
