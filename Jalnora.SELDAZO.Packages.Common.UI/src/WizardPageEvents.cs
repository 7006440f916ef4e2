/*
 * Declares delegates for wizard pages: a bool applicability check and a parameterless event.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public delegate bool WizardPageAppliesDelegate();
	public delegate void WizardPageEvent();
}
