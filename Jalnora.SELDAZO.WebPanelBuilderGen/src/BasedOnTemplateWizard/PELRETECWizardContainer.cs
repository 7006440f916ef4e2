/*
 * Runs a two-page wizard whose pages share one PELRETECResult and one controller, then turns the
 * chosen option into serialized form designer text. Initialize must run before ApplyOption, which
 * reads the m_result it creates. ApplyOption builds the form on a throwaway web panel rather than
 * on the designer's own object.
 */
using System.IO;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.PredefinedOptionsWizard;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public partial class PELRETECWizardContainer : Container
	{
		private void Initialize()
		{
			m_result = new PELRETECResult();

			// The as cast passes null when the designer's object is not a WebPanel.
			_pelretecController = new PELRETECPredefinedOptionsController(_fromDesignerPart.Model, _fromDesignerPart.KBObject as WebPanel);

            // Pages run in the order added, so the panel type is chosen before the template.
            AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
      
            AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
		}

		public string ApplyOption()
		{
            StringWriter stringWriter = new StringWriter();
                       
            Artech.Genexus.Common.Objects.WebPanel webPanel = new Artech.Genexus.Common.Objects.WebPanel(_fromDesignerPart.Model)
            {
                Name = "DummyPanel"
            };
            FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();

            // The direct cast throws InvalidCastException if the manager returned for this GUID is
            // not an IGeneratorManager.
            IGeneratorManager generatorManager = (IGeneratorManager)formDesignerPart.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);

            formDesignerPart.SetGeneratorManager(generatorManager);
                        
			PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(m_result.SelectedOption, m_result, formDesignerPart);

			// Only the form part is serialized, so the caller gets that part's text, not the whole
			// dummy panel.
			formDesignerPart.Serialize(stringWriter);

			return stringWriter.ToString();
		}

		public override void OnClose()
		{}
	}
}
