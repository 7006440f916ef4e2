/*
 * Runs a template-based wizard for a web panel and turns its choices into web form source text.
 * Initialize builds the pages around one shared controller and result object, so selections made
 * on either page collect in that result. ApplyOption then applies the selected option to a scratch
 * panel's form part and serializes it.
 */
using System.IO;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public class PELRETECWizardContainer : Container
    {
        private void Initialize()
        {
            // The "as" cast leaves the panel null when the designer part's object is not a
            // WebPanel.
            _pelretecController = new PELRETECPredefinedOptionsController(_fromDesignerPart.Model, _fromDesignerPart.KBObject as WebPanel);
            m_result = new PELRETECResult();

            AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
            AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
        }

        /// <summary>
        /// This function applies the user's selections and generates a string
        /// that can be put directly in the webpanel's source.
        /// </summary>
        /// <returns>The text of a webform with the settings already set in.</returns>
        public string ApplyOption()
        {
            // A throwaway panel in the same model receives the applied option, so the user's own
            // panel is not modified.
            WebPanel dummyPanel = new WebPanel(_fromDesignerPart.Model);
            dummyPanel.Name = "DummyPanel";
            FormDesignerPart baseform = dummyPanel.Parts.Get<FormDesignerPart>();
            using (StringWriter sw = new StringWriter())
            {
                // The direct cast throws InvalidCastException if the returned manager does not
                // implement IGeneratorManager.
                IGeneratorManager webpanel 
                        = (IGeneratorManager)baseform.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
                baseform.SetGeneratorManager(webpanel);

                //Apply.
                PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(m_result.SelectedOption, m_result, baseform);

                // Serialization must follow ApplyOption so the returned text includes the
                // selections.
                baseform.Serialize(sw);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Closing clears nothing, so m_result keeps the selections afterwards.
        /// </summary>
        public override void OnClose()
        {
        }
    }
}
