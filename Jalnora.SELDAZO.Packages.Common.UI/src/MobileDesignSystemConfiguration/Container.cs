using Artech.Common.Helpers;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	/// <summary>
	/// Wizard container whose OnClose hands the collected MobileDSCOptions to a queued
	/// ApplyChangesTask instead of applying them inline.
	/// </summary>
	public class Container : LanviRa.Utils.UI.HtmlWizard.Container
	{
        public MobileDSCOptions Result { get; set; }

		// The wizard's form creates its container with its browser; the constructor sets the flag the pages clear and
		// adds the pages. The options start from those last saved in the open model (else the first preset's); the
		// pages follow the choices: preset, colors, menu, options, listed as a menu (they name no icons).
		public Container(LanviRa.Utils.UI.Controls.WebBrowser browser) : base("Mobile Design System", browser, false, false)
		{
			Result = MobileDSCController.GetLastSavedOptions(Context.Model);
			AddPage(new ThemesPage(this));
			AddPage(new ColorsPage(this));
			AddPage(new MenuPage(this));
			AddPage(new OptionsPage(this));
		}

		public bool ThemeChanged { get; set; }

		#region Overrides

		public override void OnClose()
		{
			// Result is passed as it stands when the wizard closes, so it must be set before
			// OnClose runs.
			new ApplyChangesTask()
                                { 
                                  FeedbackDialogText = "Applying changes to the design system"
                                }.Enqueue(Result);

			// The base close runs only after the task is queued.
			base.OnClose();
		}
        #endregion
	}
}
