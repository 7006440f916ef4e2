/*
 * Form base with bool-returning finish and cancel callbacks and an overridable InitializeWizard
 * that does nothing here.
 */
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class WizardForm : Form
	{
		public CancellableEvent OnFinish;
		public CancellableEvent OnCancel;

		public delegate bool CancellableEvent();

		public virtual void InitializeWizard()
		{
		}

		public WizardForm()
		{
		}
	}
}
