/*
 * Builds a two-page wizard whose pages share one controller and one result object, then applies
 * the chosen option to the form part of a temporary web panel and returns that form serialized as
 * text. ApplyOption reads m_result, which Initialize creates.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Resources;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.IO;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public partial class PELRETECWizardContainer : Container
	{
		private void Initialize()
		{
			m_result = new PELRETECResult();
			// The controller takes the model and web panel of the designer part this container was
			// opened from; if that object is not a WebPanel, the as cast passes null.
			_pelretecController = new PELRETECPredefinedOptionsController(((KBObjectPart)this._fromDesignerPart).Model, ((KBObjectPart)this._fromDesignerPart).KBObject as WebPanel);
			this.AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(),
				_pelretecController, m_result));
			this.AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
		}

		public String ApplyOption()
		{
			//Initializing a dummy panel in the kbModel to host the form designer part
			WebPanel dummy = new WebPanel(_fromDesignerPart.Model);
			dummy.Name = "DummyPanel";
			FormDesignerPart formPart = ((KBObject)dummy).Parts.Get<FormDesignerPart>();

			IGeneratorManager generatorManager = formPart.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
			formPart.SetGeneratorManager(generatorManager);

			// The result object shared by both wizard pages supplies the selected option and is
			// passed along with it.
			PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(m_result.SelectedOption, m_result, formPart);

			StringWriter writer = new StringWriter();

			//Serializing the form part
			formPart.Serialize(writer);

			return writer.ToString();
		}

		public override void OnClose() { }
	}
}
