/*
 * Builds a one-page wizard whose interaction-selection page lists the generator's interactions,
 * each shown with its name, description (passed twice) and preview image, and records the choice
 * in a new PELRETECResult.
 */
using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public partial class PELRETECWizardContainer : Container
	{
		private void Initialize()
		{
			// Created before the page so the page and the container share the same result object.
			this.m_result = new PELRETECResult();

			base.AddPage(
					new InteractionSelectionPage("Interaction selection",
						PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(
							it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath)),
						m_result));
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
