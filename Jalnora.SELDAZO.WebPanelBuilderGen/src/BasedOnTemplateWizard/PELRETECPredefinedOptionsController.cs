/*
 * Drives the predefined-options wizard for web panels. It supplies the option list for the chosen
 * interaction and hides list options whose referenced web panels are missing or that lack visible
 * detailed filters. It also renders HTML previews. Previews and filter checks both build a
 * throwaway web panel: its form designer part is copied from _webPanel through XML, and the shared
 * option generator then applies the chosen option to it. GetAllPredefinedOptionsFromMetadata
 * stores the result's base object in m_BaseObject, and ValidateHasDetailedFilters reuses whatever
 * value was last stored there. The selected option lives on the PELRETECResult passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.PredefinedOptionsWizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    {
        public override bool SlowLoadingOptions { get => true; }

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            if (predefinedOption is ListPredefinedOptionMetadata listPredefinedOption)
            {
                if (ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName))
                {
                    if (ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName))
                    {
                        if (ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName))
                        {
                            if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout)
                            {
                                if (listPredefinedOption.DynamicLayoutQualifiedName != null)
                                {
                                    return ValidateHasDetailedFilters(listPredefinedOption);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return ValidateHasDetailedFilters(listPredefinedOption);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Options not flagged ShowOnlyIfHasDetailedFilters pass. A flagged option is applied to a
        /// dummy designer through a fresh List-interaction result that carries m_BaseObject. It
        /// passes only if the resulting form has a grid whose filters node has visible detailed
        /// filters; a missing grid or filters node makes it fail.
        /// </summary>
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            if (listPredefinedOption.ShowOnlyIfHasDetailedFilters)
            {
                var result = new PELRETECResult();
                result.BaseObject = m_BaseObject;
                result.Interaction = InteractionType.List;
                result.SelectedOption = listPredefinedOption.Name;

                var webPanel = (WebFormNode)CreateDummyDesigner(result, listPredefinedOption.Name).RootElement;
                var grid = webPanel.GetChildByType<BaseGridNode>();

                if (grid != null)
                {
                    var filter = grid.GetChildByType<FiltersNode>();

                    return ((bool)(filter != null && filter.HasVisibleDetailedFilters()));
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// A null name counts as valid because the option references no panel there. A non-null
        /// name must resolve to a web panel in the model of _webPanel.
        /// </summary>
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            if (qualifiedName != null)
            {
                if (KBObject.Get(_webPanel.Model, Artech.Genexus.Common.ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
                {
                    return false;
                }
            }

            return true;
        }

        public override StyleObject GetStyleObject()
        {
            // The style comes from the responsive theme set in the web panel designer settings of
            // m_Model.
            return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
        }

        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            // Each option takes the generator's description for both of its descriptive arguments.
            return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
        }

        /// <summary>
        /// Maps the interaction to the matching generator list; any other interaction yields an
        /// empty sequence. A null base object on the result leaves the previously stored
        /// m_BaseObject in place.
        /// </summary>
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            var baseObject = result.BaseObject;
            if (baseObject != null)
            {
                m_BaseObject = baseObject;
            }

            if (result.Interaction == InteractionType.List)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Detail)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Edit)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
            }
            else if (result.Interaction == InteractionType.Wizard)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
            }

            return Enumerable.Empty<GenericPredefinedOptionMetadata>();
        }

        public override string Namespace()
        {
            return "PELRETECSelection";
        }

        /// <summary>
        /// Creates an unsaved web panel in m_Model and attaches the web panel designer generator
        /// manager to its form part. It then loads the current form of _webPanel by round-tripping
        /// it through XML, so the option is applied to the copy. With a null or empty option, the
        /// returned part is just that copy.
        /// </summary>
        public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
        {
            var generator = PELRETECPredefinedOptionGenerator.OptionGenerator;

            var webPanel = new WebPanel(m_Model);
            webPanel.Name = "DummyPanel";

            var rootElement = webPanel.Parts.Get<FormDesignerPart>();
            var generatorManager = (IGeneratorManager)rootElement.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);

            rootElement.SetGeneratorManager(generatorManager);
            rootElement.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());
            if (!String.IsNullOrEmpty(selectedOption))
            {
                // A result that is not a PELRETECResult is passed on as null.
                generator.ApplyOption(selectedOption, result as PELRETECResult, rootElement);
            }

            return rootElement;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // Each Step call records the phase just finished under the given label; End closes the
            // measurement.
            PerformanceHelper m_Performance = new PerformanceHelper("GetPreviewHtml", "");

            var webPanel = CreateDummyDesigner(result, selectedOption);
            m_Performance.Step("CreateDummyDesigner");

            var htmlPreview = new WebPanelDesignerPreviewProvider(webPanel.RootElement as WebFormNode);
            m_Performance.Step("new WebPanelDesignerPreviewProvider");

            // Contents are refreshed before PreviewHtml is read.
            htmlPreview.RefreshContents();
            m_Performance.Step("RefreshContents");

            var previewHtml = htmlPreview.PreviewHtml;
            m_Performance.Step("PreviewHtml");

            m_Performance.End();

            return previewHtml;
        }

        public override void SetSelectedOption(Result result, string selectedOption)
        {
            // The choice is stored on the result itself, where GetSelectedOption reads it back.
            var pelretecResult = result as PELRETECResult;
            pelretecResult.SelectedOption = selectedOption;
        }

        /// <summary>
        /// Keeps the stored option if its code is among the wizard options for this result.
        /// Otherwise it falls back to the first available option and stores that too: a stored code
        /// missing from options A and B becomes A. With no options, the stored value, possibly null
        /// or empty, is returned unchanged.
        /// </summary>
        public override string GetSelectedOption(Result result)
        {
            var pelretecResult = result as PELRETECResult;
            if (!String.IsNullOrEmpty(pelretecResult.SelectedOption) && GetWizardPredefinedOptions(pelretecResult).Any(option => option.Code == pelretecResult.SelectedOption))
            {
                return pelretecResult.SelectedOption;
            }
            else if (GetWizardPredefinedOptions(pelretecResult).Any())
            {
                string selectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
                pelretecResult.SelectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
                return selectedOption;
            }
            return pelretecResult.SelectedOption;
        }

        /// <summary>
        /// The family is read from the general settings of m_Model and returned as its string form.
        /// </summary>
        public override string GetDesignSystemFamily() => DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(m_Model)).ToString();
    }
}
