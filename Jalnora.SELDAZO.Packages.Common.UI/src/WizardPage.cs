/*
 * Tab page carrying public applies, activate and skipped callbacks.
 */
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class WizardPage : TabPage
	{
		public Jalnora.SELDAZO.Packages.Common.UI.WizardPageAppliesDelegate Applies;

		public WizardPageEvent OnActivate;

		public WizardPageEvent OnSkiped;

		public WizardPage()
		{
		}

		/// <summary>
		/// Copies only the source page's Text; its other properties and controls are not taken.
		/// </summary>
		public WizardPage(TabPage tabPage) : base(tabPage.Text)
		{
		}
	}
}
