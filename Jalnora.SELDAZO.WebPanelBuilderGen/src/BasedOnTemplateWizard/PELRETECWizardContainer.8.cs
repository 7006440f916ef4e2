/*
 * Sets up a wizard that holds one interaction-selection page, built from the interactions the
 * predefined option generator chooses to show. The page and the container share a single result
 * object. Closing adds no behaviour of its own, and cancelling defers to the base container.
 */
using System.Windows.Forms;
using Jalnora.Common.Helpers.Packages;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Paths;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.FormParts;

using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	public partial class PELRETECWizardContainer : Container
	{
		private void Initialize()
		{
			// The result is created before the page is added, because the page is given this same
			// instance to fill in.
			m_result = new PELRETECResult();
			// Each interaction becomes one option with its name, description and preview image;
			// the description fills two argument positions.
			AddPage(new InteractionSelectionPage("Interaction selection", PELRETECPredefinedOptionGenerator.OptionGenerator.InteractionsToShow().Select(it => new WizardPredefinedOption(it.Name, it.Description, it.Description, it.PreviewImagePath)), m_result));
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
