/*
 * Pairs an object name with a description, and shows only the description wherever the item is
 * rendered as text.
 */
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		private struct PreviewSelectorItem
		{
			public string ObjectName;

			public string Description;

			/// <summary>
			/// WinForms list controls display items through ToString by default, so they show this
			/// text.
			/// </summary>
			public override string ToString()
			{
				return this.Description;
			}
		}
	}
}
