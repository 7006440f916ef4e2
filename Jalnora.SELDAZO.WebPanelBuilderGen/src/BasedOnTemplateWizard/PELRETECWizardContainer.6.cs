/*
 * Runs a two-page wizard (interaction type, then predefined template) whose pages and controller
 * all write into one shared PELRETECResult; ApplyOption later renders the chosen option into a
 * throwaway panel and returns it as text.
 */
using System.IO;

using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public partial class PELRETECWizardContainer : Container
	{
		private PELRETECPredefinedOptionsController _pelretecController;

		private void Initialize()
		{
			// The result has to exist before the pages are built, because both pages receive this
			// same instance.
			m_result = new PELRETECResult();
			_pelretecController = new PELRETECPredefinedOptionsController(_fromDesignerPart.Model, _fromDesignerPart.KBObject as WebPanel);

			this.AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));

			//add options page
			this.AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
		}
		public string ApplyOption()
		{
			// A dummy panel object is created to get a designer part
			// before applying the option.

			WebPanel dummyPanel = new WebPanel(_fromDesignerPart.Model);
			dummyPanel.Name = "DummyPanel";
			FormDesignerPart designerPart = dummyPanel.Parts.Get<FormDesignerPart>();
			// The designer part needs the web panel designer's generator manager set before an
			// option can be applied to it.
			IGeneratorManager manager = (IGeneratorManager)designerPart.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
			designerPart.SetGeneratorManager(manager);

			PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(
				m_result.SelectedOption, m_result, designerPart);
			StringWriter sb = new StringWriter();

			((KBObjectPart)designerPart).Serialize(sb);
			return sb.ToString();
		}
		public override void OnClose()
		{
		}
	}
}
