/*
 * Defines the fixed set of command identifiers for the common UI package as static CommandKey
 * fields, each built from the package's Guid and a name string. Other code refers to these fields
 * rather than building keys itself, so the string passed here, not the field name, is what each
 * key carries. Most field names and strings match, but several differ.
 */
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	/// <summary>
	/// All fields are static readonly and are created together the first time the class is touched,
	/// so LanviRaCommonUIPackage.Guid must be readable by then; no field can be reassigned
	/// afterwards.
	/// </summary>
	public static class CommandKeys
	{
		/// <summary>
		/// Every key below shares the same Guid, so within this class only the second argument
		/// tells keys apart; two fields given the same string would be constructed identically.
		/// </summary>
		public static readonly CommandKey ConvertWebForm2WPDesigner		= new CommandKey(LanviRaCommonUIPackage.Guid, "ConvertWebForm2WPDesigner");
		public static readonly CommandKey LanviRaLicenceManager		= new CommandKey(LanviRaCommonUIPackage.Guid, "LanviRaLicenceManager");
		public static readonly CommandKey LanviRaFolderOpen			= new CommandKey(LanviRaCommonUIPackage.Guid, "LanviRaFolderOpen");
		public static readonly CommandKey LanviRaCreateSecurity		= new CommandKey(LanviRaCommonUIPackage.Guid, "LanviRaCreateSecurity");
		public static readonly CommandKey InstallCollaborationModule 	= new CommandKey(LanviRaCommonUIPackage.Guid, "InstallCollaborationModule");
		public static readonly CommandKey LanviRaRemoveSecurity		= new CommandKey(LanviRaCommonUIPackage.Guid, "LanviRaRemoveSecurity");
		/// <summary>
		/// Home through IssueTracking form a run of keys whose strings match their field names
		/// exactly.
		/// </summary>
		public static readonly CommandKey Home							= new CommandKey(LanviRaCommonUIPackage.Guid, "Home");
		public static readonly CommandKey Blog							= new CommandKey(LanviRaCommonUIPackage.Guid, "Blog");
		public static readonly CommandKey Twitter						= new CommandKey(LanviRaCommonUIPackage.Guid, "Twitter");
		public static readonly CommandKey News							= new CommandKey(LanviRaCommonUIPackage.Guid, "News");
		public static readonly CommandKey Forum							= new CommandKey(LanviRaCommonUIPackage.Guid, "Forum");
		public static readonly CommandKey Facebook						= new CommandKey(LanviRaCommonUIPackage.Guid, "Facebook");
		public static readonly CommandKey Youtube						= new CommandKey(LanviRaCommonUIPackage.Guid, "Youtube");
		public static readonly CommandKey IssueTracking					= new CommandKey(LanviRaCommonUIPackage.Guid, "IssueTracking");
		/// <summary>
		/// Its string matches the field name exactly, like most keys here; renaming the field alone
		/// leaves the key unchanged, since only the string is passed in.
		/// </summary>
		public static readonly CommandKey RecoverTransactionGeneXusDefault = new CommandKey(LanviRaCommonUIPackage.Guid, "RecoverTransactionGeneXusDefault");
		public static readonly CommandKey LanviRaWiki					= new CommandKey(LanviRaCommonUIPackage.Guid, "LanviRaWiki");	
		/// <summary>
		/// Field and string differ in word order: the field is LanviRaStart but the registered name
		/// is "StartLanviRa", following the same pattern as the Stop and Force keys below.
		/// </summary>
		public static readonly CommandKey LanviRaStart					= new CommandKey(LanviRaCommonUIPackage.Guid, "StartLanviRa");
		/// <summary>
		/// The registered name is "StopLanviRa", not the field name.
		/// </summary>
		public static readonly CommandKey LanviRaStop					= new CommandKey(LanviRaCommonUIPackage.Guid, "StopLanviRa");
		/// <summary>
		/// The registered name is "ForceLanviRa", not the field name.
		/// </summary>
		public static readonly CommandKey LanviRaForce					= new CommandKey(LanviRaCommonUIPackage.Guid, "ForceLanviRa");
		/// <summary>
		/// This key's string is "ChangeInteraction", which shares no words with the field name
		/// DesignSystemConfiguration; search for this string, not the field name, when tracing the
		/// command.
		/// </summary>
		public static readonly CommandKey DesignSystemConfiguration		= new CommandKey(LanviRaCommonUIPackage.Guid, "ChangeInteraction");
		/// <summary>
		/// The three Reapply keys carry distinct strings, so each is a separate command even though
		/// the names overlap; CancelLanviRaReapply further down is yet another distinct key.
		/// </summary>
		public static readonly CommandKey ReapplyLanviRaAndRebuild		= new CommandKey(LanviRaCommonUIPackage.Guid, "ReapplyLanviRaAndRebuild");
		public static readonly CommandKey ReapplyLanviRaAndBuild		= new CommandKey(LanviRaCommonUIPackage.Guid, "ReapplyLanviRaAndBuild");
		public static readonly CommandKey ReapplyLanviRa				= new CommandKey(LanviRaCommonUIPackage.Guid, "ReapplyLanviRa");
		public static readonly CommandKey ConvertWWToK2BES				= new CommandKey(LanviRaCommonUIPackage.Guid, "ConvertWWToK2BES");
		public static readonly CommandKey GenerateEventTypeInitializationProcedure = new CommandKey(LanviRaCommonUIPackage.Guid, "GenerateEventTypeInitializationProcedure");
		public static readonly CommandKey InitializeEventTypes          = new CommandKey(LanviRaCommonUIPackage.Guid, "InitializeEventTypes");
		public static readonly CommandKey CancelLanviRaReapply			= new CommandKey(LanviRaCommonUIPackage.Guid, "CancelLanviRaReapply");
		public static readonly CommandKey AnalyzeThemeChanges			= new CommandKey(LanviRaCommonUIPackage.Guid, "AnalyzeThemeChanges");
		public static readonly CommandKey ApplyThemeChanges				= new CommandKey(LanviRaCommonUIPackage.Guid, "ApplyThemeChanges");
		public static readonly CommandKey InstallUserPreferencesModule	= new CommandKey(LanviRaCommonUIPackage.Guid, "InstallUserPreferencesModule");
		public static readonly CommandKey MobileDSC						= new CommandKey(LanviRaCommonUIPackage.Guid, "MobileDSC");
		public static readonly CommandKey LoadExportFromFile			= new CommandKey(LanviRaCommonUIPackage.Guid, "LoadExportFromFile");
		public static readonly CommandKey ConvertOldAttributeNodes		= new CommandKey(LanviRaCommonUIPackage.Guid, "ConvertOldAttributeNodes");
		public static readonly CommandKey FindComboboxValueChangedReferences	= new CommandKey(LanviRaCommonUIPackage.Guid, "FindComboboxValueChangedReferences");
		public static readonly CommandKey FindDeprecatedUserControlsReferences = new CommandKey(LanviRaCommonUIPackage.Guid, "FindDeprecatedUserControlsReferences");
		public static readonly CommandKey ExportToolsTranslations		= new CommandKey(LanviRaCommonUIPackage.Guid, "ExportToolsTranslations");
		public static readonly CommandKey ExecuteMigrationFromHTMLUtils = new CommandKey(LanviRaCommonUIPackage.Guid, "ExecuteMigrationFromHTMLUtils");
		public static readonly CommandKey GenerateIntentBasedNavigationObjects	= new CommandKey(LanviRaCommonUIPackage.Guid, "GenerateIntentBasedNavigationObjects");
		public static readonly CommandKey InstallIntentBasedNavigationModule	= new CommandKey(LanviRaCommonUIPackage.Guid, "InstallIntentBasedNavigationModule");
	}
}
