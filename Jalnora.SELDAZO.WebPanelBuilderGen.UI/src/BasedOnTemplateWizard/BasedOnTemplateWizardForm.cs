// The dialog the web panel designer's UI entry point shows for "create based on template" (its caller:
// WebPanelDesignerEntryPoint.CreateBasedOnTemplate). It hosts the template selection wizard
// (PELRETECWizardContainer) in a browser, as the other HTML wizard forms do; the wizard closes it with OK or Cancel.
using System.Drawing;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.BasedOnTemplateWizard
{
	public class BasedOnTemplateWizardForm : Form
	{
		public BasedOnTemplateWizardForm(FormDesignerPart formDesignerPart)
		{
			Text = "Web Panel Designer Template Selection";
			ClientSize = new Size(1128, 552);
			ShowIcon = false;
			ShowInTaskbar = false;
			WizardContainer = new PELRETECWizardContainer(new WebBrowser(this), formDesignerPart);
		}

		public PELRETECWizardContainer WizardContainer { get; }

		/// <summary>The designer data of the template chosen in the wizard, applied to a new panel.</summary>
		public string ApplyOption()
		{
			return WizardContainer.ApplyOption();
		}
	}
}
