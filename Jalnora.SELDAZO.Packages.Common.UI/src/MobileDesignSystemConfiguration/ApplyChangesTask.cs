// The mobile wizard's container queues an ApplyChangesTask with the options it collected when it closes. As the web
// wizard's changes are applied by 018's ApplyChanges in the background, it applies the options to the open model
// through 014's MobileDSCController.ApplyChanges (the options saved in the SD panel designer's settings, the theme
// objects imported and recolored, the main program, the platforms' theme).
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ApplyChangesTask : Threading
	{
		/// <summary>
		/// parameters[0] is the wizard's MobileDSCOptions.
		/// </summary>
		public override bool Task(params object[] parameters)
		{
			SELDAZOOutput.StartSection(FeedbackDialogText);
			MobileDSCController.ApplyChanges(Context.Model, (MobileDSCOptions)parameters[0]);
			return true;
		}
	}
}
