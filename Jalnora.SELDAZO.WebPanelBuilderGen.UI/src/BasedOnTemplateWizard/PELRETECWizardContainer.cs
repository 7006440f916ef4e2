/*
 * Builds a two-page wizard for choosing a panel type and then a predefined template, and renders a
 * sample of the result. Initialize must run before ApplyOption, because it creates the shared
 * result object and the controller. Both pages write into that result object. The controller is
 * built from the model and web panel of `_fromDesignerPart`. ApplyOption reads the selected
 * option, applies it to a new throwaway web panel's form designer part, and returns that part's
 * serialized text.
 */
using System.ComponentModel;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard;
using LanviRa.Utils.UI.Gui;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using System.IO;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers.Tree;
using Jalnora.SELDAZO.ObjectDesigner.UI.CmdTypes;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Controls.TreeList;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard
{
    /// <summary>
    /// Implementa los pasos del asistente para la creación de un WebPanel.
    /// </summary>
    public class PELRETECWizardContainer : Container
    {
        /// <summary>
        /// Inicializa los pasos del asistente.
        /// </summary>
        private void Initialize()
        {
            m_result = new PELRETECResult();

            // The `as` cast yields null when the source object is not a WebPanel.
            _pelretecController = new PELRETECPredefinedOptionsController( _fromDesignerPart.Model, _fromDesignerPart.KBObject as WebPanel);

            // Both pages get the same controller and `m_result`, so the first page's choice shapes
            // the second, and ApplyOption later reads the stored option.
            AddPage(new InteractionSelectionPage(LanviRa.Resources.Messages.PanelType, _pelretecController.GetInteractionsToShow(), _pelretecController, m_result));
            AddPage(new PredefinedOptionsPage("Template", _pelretecController, m_result, true));
        }

        /// <summary>
        /// Genera los FS de ejemplo para el formulario generado.
        /// </summary>
        public string ApplyOption()
        {
            FormDesignerPart dummyFormDesignerPart;
            StringWriter stringWriter;

            // The option is applied to a new panel on the same model, not to the source part's
            // form.
            WebPanel webPanel = new WebPanel(_fromDesignerPart.Model);
            webPanel.Name = "DummyPanel";

            dummyFormDesignerPart = webPanel.Parts.Get<FormDesignerPart>();

            IGeneratorManager generatorManager = dummyFormDesignerPart.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
            // The dummy part is given the web panel designer's generator manager, looked up by a
            // fixed GUID, before the option is applied.
            dummyFormDesignerPart.SetGeneratorManager(generatorManager);

            PELRETECPredefinedOptionGenerator PELRETECGen = PELRETECPredefinedOptionGenerator.OptionGenerator;

            PELRETECGen.ApplyOption(m_result.SelectedOption, m_result, dummyFormDesignerPart);

            stringWriter = new StringWriter();

            // Genera el código de ejemplo del FS.
            dummyFormDesignerPart.Serialize(stringWriter);

            // Returns the text that Serialize wrote for the dummy part.
            return stringWriter.ToString();
        }

        /// <summary>
        /// Realiza las tareas necesarias cuando se cierra el asistente
        /// </summary>
        public override void OnClose()
        {
        }
    }
}
