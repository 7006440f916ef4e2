// Written for a gap: LanviRaCommonUIPackage.Initialize adds a CommandManager as its command target, and no file
// held one. It joins each key of CommandKeys to the code of the parts that does its work, run on the model open in
// the IDE; a command that names objects gets their names as its parameters. The keys whose work exists in no file
// (the links, the folder, security, the transaction's default, forcing, initializing event types, converting old
// attribute nodes, the two reference searches, the mobile design system wizard) are not added: the README names them.
// The design system wizard (ChangeInteraction) opens as a dialog; once it is closed its preview's temporary domains go.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
			AddCommand(CommandKeys.AnalyzeThemeChanges, d => { new FindDialog().ShowDialog(); return true; });
			AddCommand(CommandKeys.ApplyThemeChanges, d => { new ApplyDialog().ShowDialog(); return true; });
			AddCommand(CommandKeys.LoadExportFromFile, d => ImportExport.ImportXPZ((string)d.Parameters[0], Model, ImportExport.DefaultImportOptions));
			AddCommand(CommandKeys.ExportToolsTranslations, d => KBObjectUtils.ExportToolsTranslations(Model));
			AddCommand(CommandKeys.ExecuteMigrationFromHTMLUtils, d => MigrationFromHTMLUtils.ExecuteMigrationFromNonResponsiveKB(Model));
			AddCommand(CommandKeys.ConvertWWToK2BES, d => d.Parameters.All(n => WWToESConversion.Helper.ConvertWWTransactionToES.ConvertTransaction(Transaction.Get(Model, new QualifiedName(n.ToString()))).Count == 0));
			AddCommand(CommandKeys.DesignSystemConfiguration, d => { using (var wizard = new DscHtmlWizard.WizardForm()) { wizard.ShowDialog(); wizard.DropTmpDomains(); } return true; });
			// The licence manager is the licence library's own program, where 002's HelperPol points a refused user.
			AddCommand(CommandKeys.LanviRaLicenceManager, d => File.Exists(LicenceManagerPath) && Process.Start(LicenceManagerPath) != null);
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
