/*
 * Supplies a template-based wizard with predefined layout options for each interaction type,
 * decides which list options to offer, and renders HTML previews of an option. Previews and the
 * detailed-filter check both build a throwaway web panel. That panel's form designer is a copy of
 * the current panel's designer, and the shared option generator applies the chosen option to it.
 * GetAllPredefinedOptionsFromMetadata stores a non-null base object in m_BaseObject, and
 * ValidateHasDetailedFilters later reads that field. GetSelectedOption falls back to the first
 * available option code when the stored code is empty or unknown.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Utils;
    using LanviRa.Utils.Preview;
    using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;


    public class PELRETECPredefinedOptionsController : PredefinedOptionsController
    {
        public override bool SlowLoadingOptions
        {
            get { return true; }
        }

        /// <summary>
        /// A list option is hidden in three cases: one of its three named web panels is set but
        /// missing from the model, it asks for dynamic-layout grid rendering without naming a
        /// dynamic layout, or it fails the detailed-filter check. Options of any other metadata
        /// type are always shown.
        /// </summary>
        protected override bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            if (predefinedOption is ListPredefinedOptionMetadata listPredefinedOption)
            {
                if (!ValidateWebPanelQualifiedName(listPredefinedOption.GridBasicLayoutQualifiedName))
                {
                    return false;
                }
                if (!ValidateWebPanelQualifiedName(listPredefinedOption.WebPanelBasicLayoutQualifiedName))
                {
                    return false;
                }
                if (!ValidateWebPanelQualifiedName(listPredefinedOption.DynamicLayoutQualifiedName))
                {
                    return false;
                }
                // A null name passes ValidateWebPanelQualifiedName, so this separate check is
                // needed to reject dynamic rendering that has no layout to render with.
                if (listPredefinedOption.DynamicLayoutQualifiedName == null &&
                    listPredefinedOption.GridControlRender == GridRenderEnum.DynamicLayout)
                {
                    return false;
                }
                return ValidateHasDetailedFilters(listPredefinedOption);
            }

            return true;
        }

        /// <summary>
        /// Options not flagged ShowOnlyIfHasDetailedFilters pass at once. Otherwise the option is
        /// applied to a dummy designer as a List interaction on m_BaseObject. It passes only if the
        /// resulting form has a grid whose filters node reports visible detailed filters; a missing
        /// grid or filters node hides it.
        /// </summary>
        private bool ValidateHasDetailedFilters(ListPredefinedOptionMetadata listPredefinedOption)
        {
            if (!listPredefinedOption.ShowOnlyIfHasDetailedFilters)
            {
                return true;
            }
            var result = new PELRETECResult();
            result.BaseObject = m_BaseObject;
            result.Interaction = InteractionType.List;
            result.SelectedOption = listPredefinedOption.Name;
            BaseGridNode grid = ((WebFormNode)CreateDummyDesigner(result, listPredefinedOption.Name).RootElement).GetChildByType<BaseGridNode>();
            if (grid == null)
            {
                return false;
            }
            var filters = grid.GetChildByType<FiltersNode>();
            if (filters == null)
            {
                return false;
            }
            return filters.HasVisibleDetailedFilters();
        }

        /// <summary>
        /// A null name counts as valid. A non-null name is valid only if a web panel with that
        /// qualified name exists in the model of _webPanel.
        /// </summary>
        private bool ValidateWebPanelQualifiedName(string qualifiedName)
        {
            if (qualifiedName != null && KBObject.Get(_webPanel.Model, ObjClass.WebPanel, new QualifiedName(qualifiedName)) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The style comes from the responsive theme set in the designer settings of m_Model.
        /// </summary>
        public override StyleObject GetStyleObject()
        {
            return new StyleObject(WebPanelDesignerSettings.Get(m_Model).ResponsiveTheme.GetKBObject(m_Model));
        }

        public IEnumerable<WizardPredefinedOption> GetInteractionsToShow()
        {
            // The description fills both text arguments of each wizard option.
            return PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath));
        }

        /// <summary>
        /// Each interaction type maps to its own generator list, and any other type yields an empty
        /// sequence. A null base object leaves the previously stored m_BaseObject in place.
        /// </summary>
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result)
        {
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
            return Enumerable.Empty<GenericPredefinedOptionMetadata>();
        }

        public override string Namespace()
        {
            return "PELRETECSelection";
        }

        /// <summary>
        /// The dummy panel lives in m_Model and receives the current designer through an XML round
        /// trip, so applying an option changes only the copy. The generator manager is set before
        /// deserializing. With a null or empty option, the unmodified copy is returned.
        /// </summary>
        public FormDesignerPart CreateDummyDesigner(Result result, string selectedOption)
        {
            FormDesignerPart dummyDesigner;

            Jalnora.Genexus.Common.Objects.WebPanel dummyPanel = new Jalnora.Genexus.Common.Objects.WebPanel(m_Model);
            dummyPanel.Name = "DummyPanel";
            dummyDesigner = dummyPanel.Parts.Get<FormDesignerPart>();

            var generatorManager = (IGeneratorManager)dummyDesigner.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
            dummyDesigner.SetGeneratorManager(generatorManager);

            dummyDesigner.DeserializeFromXml(_webPanel.Parts.Get<FormDesignerPart>().SerializeToXml());
            if (!String.IsNullOrEmpty(selectedOption))
            {
                PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(selectedOption, result as PELRETECResult, dummyDesigner);
            }

            return dummyDesigner;
        }

        public override string GetPreviewHtml(Result result, string selectedOption)
        {
            // The preview is built from the dummy form's root, so the real panel is never altered
            // by previewing.
            WebPanelDesignerPreviewProvider resultPELRETECPreviewProvider = new WebPanelDesignerPreviewProvider(CreateDummyDesigner(result, selectedOption).RootElement as WebFormNode);

            resultPELRETECPreviewProvider.RefreshContents();
            return resultPELRETECPreviewProvider.PreviewHtml;
        }

        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PELRETECResult).SelectedOption = selectedOption;
        }

        /// <summary>
        /// With no options available, the stored code is returned as is, even if empty. Otherwise
        /// an empty stored code, or one matching no option code, is replaced by the first option's
        /// code and saved on the result. For example, with options A and B and a stored C, the
        /// stored code becomes A.
        /// </summary>
        public override string GetSelectedOption(Result result)
        {
            if (!GetWizardPredefinedOptions(result).Any())
            {
                return (result as PELRETECResult).SelectedOption;
            }
            if (String.IsNullOrEmpty((result as PELRETECResult).SelectedOption) || !GetWizardPredefinedOptions(result).Any(option => (option.Code == (result as PELRETECResult).SelectedOption)))
            {
                (result as PELRETECResult).SelectedOption = GetWizardPredefinedOptions(result).First().Code;
                return GetWizardPredefinedOptions(result).First().Code;
            }
            return (result as PELRETECResult).SelectedOption;
        }
    }
}
