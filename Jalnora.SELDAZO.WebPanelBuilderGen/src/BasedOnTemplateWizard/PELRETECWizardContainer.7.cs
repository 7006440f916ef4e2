/*
 * Runs a two-page wizard to pick an interaction type and then a predefined template for a web
 * panel. It then applies the chosen option to the form of a new panel and returns that form as
 * serialized text. Initialize creates the result and controller that both pages and ApplyOption
 * share.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.IO;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard {
	public partial class PELRETECWizardContainer : Container {
		void Initialize() {
			m_result = new PELRETECResult();
			_pelretecController = new PELRETECPredefinedOptionsController(_fromDesignerPart.Model, _fromDesignerPart.KBObject as WebPanel);
			// Both pages get the same controller and m_result, so the interaction picked here is
			// there for the template page.
			this.AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
			this.AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
		}

		public string ApplyOption() {
			WebPanel w = new WebPanel(_fromDesignerPart.Model);
			w.Name = "DummyPanel";
			FormDesignerPart tabPart = w.Parts.Get<FormDesignerPart>();
			// The generator manager is set before the option is applied, so the option is built
			// against this form part.
			tabPart.SetGeneratorManager(tabPart.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID));
			// m_result is cast to PELRETECResult, so Initialize must have run first.
			PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(((PELRETECResult)m_result).SelectedOption, (PELRETECResult)m_result, tabPart);
			// Only the form part's serialized text is returned, not the panel that holds it.
			StringWriter sw = new StringWriter();
			tabPart.Serialize(sw);
			return sw.ToString(); ;
		}

		public override void OnClose() {
		}

		public override void OnCancel() {
			base.OnCancel();
		}
	}
}
