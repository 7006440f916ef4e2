/*
 * Builds a wizard whose Initialize method creates a fresh PELRETECResult and adds an interaction
 * selection page listing the interactions offered by the shared predefined option generator. The
 * page is handed the same m_result object the container holds. Cancelling defers entirely to the
 * base container, while closing and applying an option do nothing here.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.NameSelection;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public class PELRETECWizardContainer : Container
    {
        private void Initialize()
        {
            // The result must exist before the page is built because the page constructor receives
            // it.
            m_result = new PELRETECResult();
            // The cast assumes the shared OptionGenerator is a PELRETECPredefinedOptionGenerator;
            // otherwise it throws. Each interaction's description fills both description arguments
            // of the option.
            AddPage(new InteractionSelectionPage("Interaction selection",
                                ((PELRETECPredefinedOptionGenerator)PELRETECPredefinedOptionGenerator.OptionGenerator).InteractionsToShow().Select(
                                it => new LanviRa.Utils.UI.HtmlWizard.PredefinedOptions.WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath)), m_result));
        }

        public void ApplyOption()
        {
        }

        public override void OnClose()
        {

        }

        public override void OnCancel()
        {
            base.OnCancel();
        }
    }
}
