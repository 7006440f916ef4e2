/*
 * Supplies a template wizard with the predefined layout options for each interaction kind, decides
 * which list options may be offered, and renders HTML previews. Previews and the detailed-filter
 * check both go through CreateDummyDesigner, which copies the current web panel's form designer
 * into a new panel and applies the chosen option there. GetAllPredefinedOptionsFromMetadata stores
 * the result's base object, and the filter check reads that stored value.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.MetadataTreeView;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    {
        public override bool SlowLoadingOptions 
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only list options are screened, and every other option is shown. A list option is hidden
        /// when a named layout is missing from the model, when its grid renders as a dynamic layout
        /// with no layout named, or when its detailed-filter requirement fails.
        /// </summary>
        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            if (predefinedOption is ListPredefinedOptionMetadata)
            {
                ListPredefinedOptionMetadata listPredefinedOption = predefinedOption as ListPredefinedOptionMetadata;

                if (!ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName))
                    return false;
                else if (!ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName))
                    return false;
                else if (!ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName))
                    return false;
                else if (listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout && listPredefinedOption.DynamicLayoutQualifiedName == null)
                    return false;

                return ValidateHasDetailedFilters(listPredefinedOption);
            }
            return true;
        }

        /// <summary>
        /// Options that don't demand detailed filters pass at once. Otherwise the option is applied
        /// to a copy of the form and its grid's filters are inspected; a form with no grid, or a
        /// grid with no filters node, rejects the option.
        /// </summary>
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            if (!listPredefinedOption.ShowOnlyIfHasDetailedFilters)
                return true;

            PELRETECResult result = new PELRETECResult();
            // The base object is whatever GetAllPredefinedOptionsFromMetadata last stored from a
            // result that carried one.
            result.BaseObject = m_BaseObject;
            result.Interaction = InteractionType.ListBased;
            result.SelectedOption = listPredefinedOption.Name;

            BaseGridNode gridNode = (CreateDummyDesigner(result, listPredefinedOption.Name).RootElement as WebFormNode).GetChildByType<BaseGridNode>();

            if (gridNode != null)
            {
                FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();

                if (filtersNode != null)
                    return filtersNode.HasVisibleDetailedFilters();
            }

            return false;
        }

        /// <summary>
        /// A null name means the option names no such layout and passes; otherwise it must resolve
        /// to a web panel in the current panel's model.
        /// </summary>
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            if (qualifiedName != null)
                return KBObject.Get(_webPanel.Model, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(qualifiedName)) != null;

            return true;
        }

        public override StyleObject GetStyleObject()
        {
            return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
        }

        /// <summary>
        /// Each interaction's description fills both text arguments.
        /// </summary>
        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
        }

        /// <summary>
        /// A null base object on the result leaves the stored one unchanged. Interaction kinds
        /// other than the four handled yield an empty sequence.
        /// </summary>
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
            if (result.BaseObject != null)
                m_BaseObject = result.BaseObject;

            if (result.Interaction == InteractionType.ListBased)
                return PELRETECPredefinedOptionGenerator.OptionGenerator.ListPredefinedOptions();
            else if(result.Interaction == InteractionType.DetailBased)
                return PELRETECPredefinedOptionGenerator.OptionGenerator.DetailPredefinedOptions();
            else if(result.Interaction == InteractionType.Edit)
                return PELRETECPredefinedOptionGenerator.OptionGenerator.EditDataPredefinedOptions();

            if (result.Interaction == InteractionType.Wizard)
                return PELRETECPredefinedOptionGenerator.OptionGenerator.WizardPredefinedOptions();

            return Enumerable.Empty<GenericPredefinedOptionMetadata>();
        }

        public override string Namespace()
        {
            return "PELRETECSelection";
        }

        /// <summary>
        /// Applying an option to this new panel named DummyPanel leaves the edited panel's designer
        /// untouched. The generator manager is set before the copied XML is loaded, and an empty
        /// option name returns a plain copy of the current form.
        /// </summary>
        public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
        {
            FormDesignerPart formDesigner;

            WebPanel webPanel = new WebPanel(m_Model);
            webPanel.Name = "DummyPanel";

            formDesigner = webPanel.Parts.Get<FormDesignerPart>();
            IGeneratorManager generator = formDesigner.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
            formDesigner.SetGeneratorManager(generator);

            formDesigner.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());

            if (!string.IsNullOrEmpty(selectedOption))
                PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, formDesigner);

            return formDesigner;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The preview is built from the copy's root form node and read only after a refresh.
            WebPanelDesignerPreviewProvider provider = new WebPanelDesignerPreviewProvider(CreateDummyDesigner(result, selectedOption).RootElement as WebFormNode);
            provider.RefreshContents();

            return provider.PreviewHtml;
        }

        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PELRETECResult).SelectedOption = selectedOption;
        }

        /// <summary>
        /// Keeps the stored choice only if it matches an offered option's code, otherwise resets it
        /// to the first offered code. For example, with offered codes A and B and a stored C, the
        /// result is updated to A and A is returned. With no offered options, the stored value is
        /// returned unchanged, even if null.
        /// </summary>
        public override string GetSelectedOption(Result result)
        {
            PELRETECResult pelretecResult = result as PELRETECResult;
            if (GetWizardPredefinedOptions(pelretecResult).Any())
            {
                if (!string.IsNullOrEmpty(pelretecResult.SelectedOption) && GetWizardPredefinedOptions(pelretecResult).Any(option => pelretecResult.SelectedOption == option.Code))
                    return pelretecResult.SelectedOption;
                else
                {
                    pelretecResult.SelectedOption = GetWizardPredefinedOptions(pelretecResult).First().Code;
                    return GetWizardPredefinedOptions(pelretecResult).First().Code;
                }
            }

            return pelretecResult.SelectedOption;
        }
    }
}
