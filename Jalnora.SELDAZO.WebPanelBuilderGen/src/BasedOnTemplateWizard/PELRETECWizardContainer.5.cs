/*
 * Builds a two-page wizard, interaction selection followed by template options. Both pages share
 * one controller and one result object. ApplyOption then applies the chosen option to the designer
 * part of a temporary web panel and returns that designer's serialized text. Initialize must run
 * before ApplyOption, because Initialize creates m_result.
 */
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils;
using System.IO;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public partial class PELRETECWizardContainer : Container
    {
        private void Initialize()
        {
            // The "as" cast gives null when the source object is not a WebPanel.
            _pelretecController = new PELRETECPredefinedOptionsController((KBModel)_fromDesignerPart.Model, (_fromDesignerPart.KBObject) as WebPanel);
            m_result = new PELRETECResult();
            // Both pages write into the same m_result, so choices made on the first page are still
            // there when the second page and ApplyOption read it.
            this.AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
            this.AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
        }

        public string ApplyOption()
        {
            FormDesignerPart designer;
            IGeneratorManager manager;
            StringWriter writer = new StringWriter();
            // This throwaway panel in the same model only supplies a fresh designer part to
            // receive the option.
            WebPanel temporaryWebPanel = new WebPanel((KBModel)_fromDesignerPart.Model);
            temporaryWebPanel.Name = "DummyPanel";

            designer = temporaryWebPanel.Parts.Get<FormDesignerPart>();
            manager = designer.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
            // The designer is given the web panel generator manager before the option is applied
            // to it.
            designer.SetGeneratorManager(manager);

            PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(m_result.SelectedOption, m_result, designer);

            // The designer's serialized text is the method's whole result, returned as a string.
            designer.Serialize(writer);
            return writer.ToString();
        }

        public override void OnClose()
        {
        }
    }
}
