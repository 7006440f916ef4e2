/*
 * Backs a wizard step that offers layout options for a web panel, decides which of them to show,
 * renders previews and keeps track of the chosen one. The base controller fetches the options for
 * the current interaction through GetAllPredefinedOptionsFromMetadata and then passes each one
 * through ShowPredefinedOptionBasedOnDefinition. That call also updates m_BaseObject, which the
 * detailed-filter check copies into its probe result. Previews and that check both go through
 * CreateDummyDesigner, which applies an option to a copy of the panel's designer rather than to
 * the panel itself. GetSelectedOption falls back to the first offered option when the stored
 * choice is empty or no longer offered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    /// <summary>
    /// Wizard step for web panel layouts: hides list options whose referenced web panels are
    /// missing or that need detailed filters, previews options on a copy of the panel, and keeps
    /// the chosen option in the PELRETECResult.
    /// </summary>
    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    {
        /// <summary>
        /// Options load slowly because the detailed-filter check may build a full dummy designer
        /// for every list option.
        /// </summary>
        public override bool SlowLoadingOptions => true;

        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            ListPredefinedOptionMetadata listOption = null;
            if (predefinedOption is ListPredefinedOptionMetadata)
            {
                listOption = (ListPredefinedOptionMetadata) predefinedOption;
            }

            // Only list options are checked; detail, edit-data and wizard options are always
            // shown.
            if (listOption == null)
            {
                return true;
            }

            // Each layout name must resolve to an existing web panel, but a null name passes.
            if (!ValidateWebPanelQualifiedName(listOption.GridBasicLayoutQualifiedName))
            {
                return false;
            }

            if (!ValidateWebPanelQualifiedName(listOption.WebPanelBasicLayoutQualifiedName))
            {
                return false;
            }

            if (!ValidateWebPanelQualifiedName(listOption.DynamicLayoutQualifiedName))
            {
                return false;
            }

            // A null dynamic layout name passes the check above, so it is rejected here when the
            // grid renders with a dynamic layout.
            if (listOption.GridControlRender == GridRenderEnum.DynamicLayout && listOption.DynamicLayoutQualifiedName == null)
            {
                return false;
            }

            // This runs last because it is the costly step.
            return ValidateHasDetailedFilters(listOption);
        }

        /// <summary>
        /// Options without the ShowOnlyIfHasDetailedFilters flag pass. Flagged options are applied
        /// to a dummy panel, and they pass only if that panel has a grid, the grid has a
        /// FiltersNode, and that node reports visible detailed filters.
        /// </summary>
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            if (listPredefinedOption.ShowOnlyIfHasDetailedFilters)
            {
                // The probe result mirrors a real List selection of this option, so ApplyOption
                // works from the same inputs.
                var pelretecResult = new PELRETECResult();
                pelretecResult.BaseObject = m_BaseObject;
                pelretecResult.Interaction = InteractionType.List;
                pelretecResult.SelectedOption = listPredefinedOption.Name;
                var designer = CreateDummyDesigner(pelretecResult, listPredefinedOption.Name);
                var gridNode = ((WebFormNode) designer.RootElement).GetChildByType<BaseGridNode>();
                if (gridNode == null)
                {
                    return false;
                }

                var filtersNode = gridNode.GetChildByType<FiltersNode>();
                if (filtersNode == null)
                {
                    return false;
                }

                return filtersNode.HasVisibleDetailedFilters();
            }

            return true;
        }

        /// <summary>
        /// Returns true for a null name or for a name found as a WebPanel in the model of
        /// _webPanel.
        /// </summary>
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            if (qualifiedName != null &&
                Jalnora.Architecture.Common.Objects.KBObject.Get(_webPanel.Model, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The style comes from the responsive theme set in the model's web panel designer
        /// settings.
        /// </summary>
        public override StyleObject GetStyleObject()
        {
            return new StyleObject(WebPanelDesignerSettings.Get(m_Model)
                .ResponsiveTheme.GetKBObject(m_Model));
        }

        /// <summary>
        /// Maps each interaction from the option generator to a wizard option, passing its
        /// description twice.
        /// </summary>
        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it =>
                new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
        }

        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            // A result without a base object keeps the one stored earlier.
            if (result.BaseObject != null)
            {
                m_BaseObject = result.BaseObject;
            }

            if (result.Interaction == InteractionType.List)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();
            }

            if (result.Interaction == InteractionType.Detail)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();
            }

            if (result.Interaction == InteractionType.EditData)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();
            }

            if (result.Interaction == InteractionType.Wizard)
            {
                return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();
            }

            // Any other interaction gets no options.
            return Enumerable.Empty<GenericPredefinedOptionMetadata>();
        }

        public override string Namespace()
        {
            return "PELRETECSelection";
        }

        /// <summary>
        /// The new WebPanel named DummyPanel first gets the web panel designer generator manager
        /// and then the current panel's form, copied by an XML round trip. The option is applied
        /// only after that, and a null or empty option leaves a plain copy.
        /// </summary>
        public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
        {
            var dummyWebPanel = new WebPanel(m_Model);
            dummyWebPanel.Name = "DummyPanel";
            var dummyDesigner = dummyWebPanel.Parts.Get<FormDesignerPart>();

            var generatorManager = (IGeneratorManager) dummyDesigner.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
            dummyDesigner.SetGeneratorManager(generatorManager);

            dummyDesigner.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());

            if (!string.IsNullOrEmpty(selectedOption))
            {
                // A result that is not a PELRETECResult reaches ApplyOption as null.
                PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, dummyDesigner);
            }

            return dummyDesigner;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The helper records how long each stage below takes, up to End.
            var performanceHelper = new PerformanceHelper("GetPreviewHtml");

            var designer = CreateDummyDesigner(result, selectedOption);

            performanceHelper.Step("CreateDummyDesigner");

            var dummyWebPanelDesignerPreviewProvider = new WebPanelDesignerPreviewProvider(designer.RootElement as WebFormNode);

            performanceHelper.Step("new WebPanelDesignerPreviewProvider");

            // The contents are refreshed before PreviewHtml is read, so the HTML reflects the
            // option just applied.
            dummyWebPanelDesignerPreviewProvider.RefreshContents();

            performanceHelper.Step("RefreshContents");

            var result1 = dummyWebPanelDesignerPreviewProvider.PreviewHtml;

            performanceHelper.Step("PreviewHtml");

            performanceHelper.End();

            return result1;
        }

        /// <summary>
        /// Throws if the result is not a PELRETECResult.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PELRETECResult).SelectedOption = selectedOption;
        }

        /// <summary>
        /// When options exist and the stored choice is empty or not among them, the first option's
        /// Code is stored and returned; for example, with options A and B and a stored C, it stores
        /// and returns A. With no options, the stored value is returned unchanged and may be null.
        /// </summary>
        public override string GetSelectedOption(Result result)
        {
            PELRETECResult pelretecResult = result as PELRETECResult;
            if (GetWizardPredefinedOptions(pelretecResult).Any())
            {
                if (string.IsNullOrEmpty(pelretecResult.SelectedOption) ||
                    !GetWizardPredefinedOptions(pelretecResult).Any(predefinedOption => pelretecResult.SelectedOption == predefinedOption.Code))
                {
                    var option = GetWizardPredefinedOptions(pelretecResult).First().Code;
                    pelretecResult.SelectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
                    return option;
                }
            }

            return (result as PELRETECResult).SelectedOption;
        }

        public override string GetDesignSystemFamily()
        {
            // Reads the design system family from the model's general settings and returns it as a
            // string.
            return DesignSystemFamilyProperty.Instance.GetValue(K2BGeneralSettings.GetK2BGeneralSettings(m_Model)).ToString();
        }
    }
}
