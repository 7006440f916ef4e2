/*
 * Builds a wizard with a single interaction selection page whose options come from the predefined
 * option generator, and hands that page the result object created in Initialize. Cancelling defers
 * to the base container.
 */
#region Imports

using System.Linq;

using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
    public class PELRETECWizardContainer : Container
    {
        private void Initialize()
        {
            // The result has to exist before the page is built, because the page receives this
            // instance.
            m_result = new PELRETECResult();

            // Each offered interaction becomes one option, with its Description passed in both
            // description slots.
            AddPage(new InteractionSelectionPage("Interaction selection", PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow()
               .Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath)), m_result));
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
