/*
 * Builds a two-page wizard over a web panel's designer part and turns the chosen option into
 * serialized form-designer text. Initialize creates one result object and one options controller,
 * and both pages share them, so choices made on the pages are what ApplyOption later reads.
 * ApplyOption applies the selected option to the form part of a newly built panel in the same
 * model and returns that part as a string.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Resources;
using System.IO;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public partial class PELRETECWizardContainer : Container
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize()
        {
            // Initialize must run before ApplyOption, which reads m_result.SelectedOption.
            m_result = new PELRETECResult();
            // The cast uses "as", so a designer part whose object is not a WebPanel passes null
            // here.
            _pelretecController = new PELRETECPredefinedOptionsController(((KBObjectPart)_fromDesignerPart).Model, ((KBObjectPart)_fromDesignerPart).KBObject as WebPanel);

            AddPage(new InteractionSelectionPage(Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
            AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, objectsExists: true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ApplyOption()
        {
            FormDesignerPart formDesignerPart = default(FormDesignerPart);
            IGeneratorManager generatorManager = default(IGeneratorManager);
            StringWriter stringWriter = default(StringWriter);

            WebPanel webPanel = new WebPanel(((KBObjectPart)_fromDesignerPart).Model);
            webPanel.Name = "DummyPanel";
            formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();

            // The generator manager is looked up by a fixed identifier and attached before the
            // option is applied.
            generatorManager = (IGeneratorManager)formDesignerPart.GeneratorManagers.GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
            formDesignerPart.SetGeneratorManager(generatorManager);
            PELRETECPredefinedOptionGenerator.OptionGenerator.ApplyOption(m_result.SelectedOption, m_result, formDesignerPart);

            stringWriter = new StringWriter();
            formDesignerPart.Serialize(stringWriter);

            return stringWriter.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClose()
        {
        }
    }
}
