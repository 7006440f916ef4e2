// LanviRaCommonUIPackage.Initialize adds a CommandManager as its command target. It joins each key of CommandKeys to
// the code of the parts that does its work, run on the model open in the IDE; a command that names objects gets their
// names as its parameters. The keys whose work no code of the parts does (the links, the folder, security, the
// transaction's default, converting old attribute nodes, the two reference searches) are not added: the README names
// them.
// The design system wizard (ChangeInteraction) opens as a dialog; once it is closed its preview's temporary domains go.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ModulesHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ReapplyLanviRa;
using Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges;
using LanviRa.KBUtilities.MigrationUtils;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class CommandManager : CommandDelegator
	{
		private static KBModel Model => UIServices.KB.CurrentModel;

		public CommandManager()
		{
			AddCommand(CommandKeys.LanviRaStart, d => SetStatus(LanviRaStatus.Active));
			AddCommand(CommandKeys.LanviRaStop, d => SetStatus(LanviRaStatus.Inactive));
			AddCommand(CommandKeys.ReapplyLanviRa, d => Reapply(null));
			AddCommand(CommandKeys.ReapplyLanviRaAndBuild, d => Reapply(build => build.BuildAll()));
			AddCommand(CommandKeys.ReapplyLanviRaAndRebuild, d => Reapply(build => build.RebuildAll()));
			AddCommand(CommandKeys.CancelLanviRaReapply, d => { ReapplyLanviRaInvoker.Instance.CancelReapply(); return true; });
			AddCommand(CommandKeys.InstallCollaborationModule, d => new CollaborationModuleImportTask().Enqueue(Model));
			AddCommand(CommandKeys.InstallUserPreferencesModule, d => new UserPreferencesImportTask().Enqueue(Model));
			AddCommand(CommandKeys.InstallIntentBasedNavigationModule, d => new IntentBasedNavigationModuleImportTask().Enqueue(Model));
			AddCommand(CommandKeys.GenerateIntentBasedNavigationObjects, d => { IntentBasedNavigationModuleHelper.UpdateGeneratedProcedures(Model); return true; });
			AddCommand(CommandKeys.GenerateEventTypeInitializationProcedure, d => CollaborationModuleHelper.UpdateEventTypeInitializationProcedure(Model));
			AddCommand(CommandKeys.ConvertWebForm2WPDesigner, d => new ConvertToWebPanelDesigner { ObjectsList = string.Join(",", d.Parameters) }.Execute(Model));
			// The theme dialogs hand what the user chose to their threads (a cancelled dialog does nothing).
			AddCommand(CommandKeys.AnalyzeThemeChanges, d => { var find = new FindDialog(); return find.ShowDialog() != DialogResult.OK || new FindAndSaveThread().Enqueue(find.NewTheme, find.OldTheme, find.OutputFilePath); });
			AddCommand(CommandKeys.ApplyThemeChanges, d => { var apply = new ApplyDialog(); return apply.ShowDialog() != DialogResult.OK || new ApplyThread().Enqueue(apply.Theme, apply.ChangesFilePath); });
			AddCommand(CommandKeys.LanviRaForce, d => LanviRaUpdateInstancesService.ApplyLanviRaInstances(Model, true));
			// The event type initialization procedure (written by GenerateEventTypeInitializationProcedure) is built and run.
			AddCommand(CommandKeys.InitializeEventTypes, d => Context.BuildAndRun(Model, KBObjectUtils.Get<Procedure>(Model, CommonObjects.InitializeEventTypes).Key));
			AddCommand(CommandKeys.LoadExportFromFile, d => ImportExport.ImportXPZ((string)d.Parameters[0], Model, ImportExport.DefaultImportOptions));
			AddCommand(CommandKeys.ExportToolsTranslations, d => KBObjectUtils.ExportToolsTranslations(Model));
			AddCommand(CommandKeys.ExecuteMigrationFromHTMLUtils, d => !MigrationFromHTMLUtils.ExecuteMigrationFromNonResponsiveKB(Model));
			AddCommand(CommandKeys.ConvertWWToK2BES, d => d.Parameters.All(n => WWToESConversion.Helper.ConvertWWTransactionToES.ConvertTransaction(Transaction.Get(Model, new QualifiedName(n.ToString()))).Count == 0));
			AddCommand(CommandKeys.DesignSystemConfiguration, d => { using (var wizard = new DscHtmlWizard.WizardForm()) { wizard.ShowDialog(); wizard.DropTmpDomains(); } return true; });
			// The licence manager is the licence library's own program, where 002's HelperPol points a refused user.
			AddCommand(CommandKeys.LanviRaLicenceManager, d => File.Exists(LicenceManagerPath) && Process.Start(LicenceManagerPath) != null);
			// The mobile design system wizard: its container in a plain dialog (held as its Tag); finishing it queues its changes.
			AddCommand(CommandKeys.MobileDSC, d => { using (var form = new System.Windows.Forms.Form { Text = "Mobile Design System", ClientSize = new System.Drawing.Size(1128, 552) })
				{ form.Tag = new MobileDesignSystemConfiguration.Container(new LanviRa.Utils.UI.Controls.WebBrowser(form)); return form.ShowDialog() == System.Windows.Forms.DialogResult.OK; } });
		}

		private static string LicenceManagerPath => Path.GetFullPath(PathHelper.PackagesPath + @"\LanviRa\GxLMgr.exe");

		private static bool SetStatus(LanviRaStatus status)
		{
			LanviRaInstallationStatusProperty.Instance.SetValue(Model, status);
			return true;
		}

		/// <summary>
		/// Reapplies the designer and the patterns; when the reapply succeeds, the build step (if any) runs.
		/// </summary>
		private static bool Reapply(Action<IBuildService> build)
		{
			EventHandler finished = null;
			finished = (sender, e) =>
			{
				ReapplyLanviRaInvoker.Instance.Finished -= finished;
				if (build != null && ((ReapplyLanviRaFinishedEventArgs)e).Success)
					build(GenexusUIServices.Build);
			};
			ReapplyLanviRaInvoker.Instance.Finished += finished;
			if (ReapplyLanviRaInvoker.Instance.RunReapplyLanviRa(Model, true, true))
				return true;
			ReapplyLanviRaInvoker.Instance.Finished -= finished;
			return false;
		}
	}
}
