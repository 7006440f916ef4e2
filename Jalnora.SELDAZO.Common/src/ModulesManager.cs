/*
 * Installs and upgrades add-on modules into a knowledge base model, driven by a Modules.xml
 * catalogue in the packages folder. Each module's installed version is stored per design system
 * family in a model property as "family|version". Catalogue lookups reload the XML file on every
 * call. Three upgrade paths read the catalogue: mandatory modules that are missing or outdated,
 * already-installed modules marked for automatic update, and minor versions shipped as versioned
 * xml files next to the package. Static flags shared by all callers make the automatic check run
 * once until reset, stop re-entrant automatic imports, and show the outdated-module warning once
 * per model.
 */
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using static LanviRa.Utils.ImportExport;
using Context = LanviRa.Utils.Context;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common
{
	public static class ModulesManager
	{
		public const string GAMINTEGRATION_MODULENAME = "GAMIntegration";
		public const string COLLABORATIONMODULE_MODULENAME = "CollaborationModule";
		public const string INTENTBASEDNAVIGATION_MODULENAME = "IntentBasedNavigation";
		public const string USERPREFERENCESMODULE_MODULENAME = "UserPreferences";

		public const string BASIC_MODULE_OBJECTS = "BasicModuleObjects";
		public const string USERCONTROLS = "UserControls";

		/// <summary>
		/// The module names that every upgrade and warning query iterates over; a module outside
		/// this array is never upgraded or warned about by those queries.
		/// </summary>
		public static readonly string[] allModules = new string[] { GAMINTEGRATION_MODULENAME, COLLABORATIONMODULE_MODULENAME, USERPREFERENCESMODULE_MODULENAME, BASIC_MODULE_OBJECTS, USERCONTROLS };

		/// <summary>
		/// Import filter deciding whether an incoming object may overwrite the object already in
		/// the model.
		/// </summary>
		public class ImportModuleImportType : ImportType
		{
			private readonly IList<ImportItem> ObjectsImplementedByModule;

			public ImportModuleImportType(IList<ImportItem> objectsImplementedByModule)
			{
				this.ObjectsImplementedByModule = objectsImplementedByModule;
			}

			public ImportModuleImportType() : this(new List<ImportItem>()) { }

			/// <summary>
			/// New objects (current null) and header-only objects are always accepted. Existing
			/// objects in the LanviRa.IntegrationProcedures module are overwritten only if they are
			/// listed in ObjectsImplementedByModule. Any other object is overwritten unless it
			/// appears in NeverOverwriteObjects.
			/// </summary>
			public override bool Include(IExportItem exportItem, KBObject current)
			{
				if (current == null || current.IsHeaderOnly())
					return true;
				if ((current.Module).QualifiedNameString == "LanviRa.IntegrationProcedures" &&
					!ImportItem.Contained(this.ObjectsImplementedByModule, current.Type, current.QualifiedNameString))
					return false;
				return !ImportItem.Contained(NeverOverwriteObjects, current.Type, current.QualifiedNameString);
			}
		}

		/// <summary>
		/// Version 0.0 means "not installed for this family"; GetModuleVersion returns it when no
		/// usable property value exists.
		/// </summary>
		public static readonly Version EmptyVersion = new Version(0, 0);
		/// <summary>
		/// Set while an automatic upgrade imports a module, so a nested automatic upgrade started
		/// during that import returns without importing.
		/// </summary>
		private static bool IsImporting = false;
		/// <summary>
		/// Cleared by CheckForModuleAutomaticUpdates after its first run. While it is false, that
		/// method and ShouldUpdateAnyModule do nothing until ResetMandatoryOrAutomaticUpdatesCache
		/// sets it again.
		/// </summary>
		private static bool CheckForMandatoryOrAutomaticUpdates = true;
		/// <summary>
		/// Models that have already received the outdated-module warnings; the set lives as long as
		/// this static class.
		/// </summary>
		private static readonly HashSet<KBModel> WarningsShown = new HashSet<KBModel>();

		/// <summary>
		/// "//Module" is evaluated from the document root, so every Module element in the file is
		/// returned, not only those under Modules.
		/// </summary>
		public static List<string> GetAllModulesPropertyNames()
		{
			List<string> propertyNames = new List<string>();
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(GetModuleConfigurationPath());
			foreach (XmlNode module in xmlDocument.SelectSingleNode("//Modules").SelectNodes("//Module"))
				propertyNames.Add(Module_PropertyName(GetModuleName(module)));
			return propertyNames;
		}

		/// <summary>
		/// The module must exist in the catalogue; otherwise node is null and the next line throws.
		/// </summary>
		public static bool DesignSystemFamilyIsSupportedByModule(DesignSystemFamily dsFamily, string moduleName)
		{

			XmlNode node = GetModuleNode(moduleName);

			return (node.SelectSingleNode(string.Format("./UXInteraction[@Name='{0}']", dsFamily)) != null);
		}

		public static string GetModuleConfigurationPath()
		{
			return PathHelper.PackagesPath + @"\LanviRa\Modules.xml";
		}

		/// <summary>
		/// For example "UserPreferences" gives "LanviRa_Module_UserPreferences_Version".
		/// </summary>
		public static string Module_PropertyName(string moduleName)
		{
			return "LanviRa_Module_" + moduleName + "_Version";
		}

		public static string GetModuleName(System.Xml.XmlNode module)
		{
			return module.Attributes["Name"].Value;
		}

		public static System.Version GetModuleInteractionVersionToImport(System.Xml.XmlNode interaction)
		{
			return new System.Version(interaction.Attributes["Version"].Value);
		}

		public static string GetModuleDescription(System.Xml.XmlNode moduleNode)
		{
			return moduleNode.Attributes["Description"].Value;
		}

		public static string GetInteractionName(System.Xml.XmlNode interaction)
		{
			return interaction.Attributes["Name"].Value;
		}

		public static void ResetMandatoryOrAutomaticUpdatesCache()
		{
			CheckForMandatoryOrAutomaticUpdates = true;
		}

		/// <summary>
		/// The value is the family's ToString, a '|' and the version, e.g. version 1.4 gives
		/// "&lt;family&gt;|1.4". The model is saved only when the stored text differs, so repeated
		/// calls with the same value avoid a save.
		/// </summary>
		public static void SetModuleVersion(KBModel model, string moduleName, DesignSystemFamily interaction, Version version)
		{
			string versionDesc = string.Format("{0}|{1}", interaction, version);
			if (!string.Equals(model.GetPropertyValueString(Module_PropertyName(moduleName)), versionDesc))
			{
				model.SetPropertyValue(Module_PropertyName(moduleName), string.Format("{0}|{1}", interaction, version));
				model.Save();
			}
		}

		/// <summary>
		/// The module name is placed inside double quotes in the XPath. Returns null when no module
		/// has that name.
		/// </summary>
		private static XmlNode GetModuleNode(string moduleName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(GetModuleConfigurationPath());
			return xmlDocument.SelectSingleNode("//Module[@Name=\"" + moduleName + "\"]");
		}

		/// <summary>
		/// A null module node yields null, so callers can chain the lookups.
		/// </summary>
		private static System.Xml.XmlNode GetInteractionNode(System.Xml.XmlNode moduleNode, DesignSystemFamily dsFamily)
		{
			return moduleNode?.SelectSingleNode(string.Format("UXInteraction[@Name=\"{0}\"]", dsFamily));
		}

		/// <summary>
		/// For example "UserPreferences" gives "LanviRa_IsUserPreferencesInstalling".
		/// </summary>
		private static string InstallingKey(string moduleName)
		{
			return "LanviRa_Is" + moduleName + "Installing";
		}

		public static void StartInstallingModule(KBModel model, string moduleName)
		{
			CacheInModelProperty<bool>.SetValue(model, InstallingKey(moduleName), true);
		}

		public static void EndInstallingModule(KBModel model, string moduleName)
		{
			CacheInModelProperty<bool>.Reset(model, InstallingKey(moduleName));
		}

		/// <summary>
		/// WarnInfModueIsNotUpToDate reads this flag so it does not warn about a module while that
		/// module's import is running.
		/// </summary>
		public static bool IsModuleInstalling(KBModel model, string moduleName)
		{
			return CacheInModelProperty<bool>.GetValue(model, InstallingKey(moduleName));
		}

		/// <summary>
		/// Returns true when the family has no interaction for the module, and false when the
		/// module is missing from the catalogue. Otherwise the installed version must be at least
		/// the target: installed 0.0 (never imported) against target 1.0 gives false, and installed
		/// 2.1 against target 2.0 gives true.
		/// </summary>
		public static bool IsModuleUpToDate(KBModel model, string moduleName, DesignSystemFamily dsFamily)
		{
			XmlNode moduleNode = GetModuleNode(moduleName);
			if (moduleNode != null)
			{
				XmlNode Interaction = GetInteractionNode(moduleNode, dsFamily);
				if (Interaction == null)
				{
					return true; // Module not supported in DS
				}
				Version VersionCurrentInstalled = GetModuleVersion(model, moduleName, dsFamily);
				Version VersionTargetImport = GetModuleInteractionVersionToImport(Interaction);
				if (VersionCurrentInstalled < VersionTargetImport)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The other outputs are discarded; the result is null when the module or its interaction
		/// is not in the catalogue.
		/// </summary>
		public static string GetModuleXPZPathForInteraction(string moduleName, DesignSystemFamily dsFamily)
		{
			string xpzPath;
			System.Version targetVersion;
			BaseCollection<string> objectsToRemove;
			string moduleDescription;
			bool forceImportAllObjects;
			List<string> errors;
			GetModuleInformationForInteraction(moduleName, dsFamily, out xpzPath, out targetVersion, out objectsToRemove, out moduleDescription, out forceImportAllObjects, out errors);
			return xpzPath;
		}

		/// <summary>
		/// Every out value is reset first, so on failure callers get nulls and false plus exactly
		/// one message in errors. On success the package path is made absolute, and
		/// ForceImportAllObjects counts only when the attribute exists and equals "true" in any
		/// letter case.
		/// </summary>
		public static bool GetModuleInformationForInteraction(string moduleName, DesignSystemFamily dsFamily, out string xpzPath, out Version targetVersion, out BaseCollection<string> objectsToRemove, out string moduleDescription, out bool forceImportAllObjects, out List<string> errors)
		{
			errors = new List<string>();
			moduleDescription = null;
			objectsToRemove = null;
			targetVersion = null;
			xpzPath = null;
			forceImportAllObjects = false;


			XmlNode moduleNode = GetModuleNode(moduleName);

			if (moduleNode == null)
			{
				errors.Add(string.Format(LanviRa.Resources.Messages.ModuleNotFound, moduleName));
				return false;
			}

			XmlNode interaction = GetInteractionNode(moduleNode, dsFamily);

			if (interaction == null)
			{
				errors.Add(string.Format(LanviRa.Resources.Messages.InteractionNotSupportedInModule, dsFamily, moduleName));
				return false;
			}

			moduleDescription = GetModuleDescription(moduleNode);
			targetVersion = GetModuleInteractionVersionToImport(interaction);

			xpzPath = GetModuleXPZAbsolutePath(GetModuleXPZPath(interaction));
			objectsToRemove = GetObjectsToRemove(interaction);
			forceImportAllObjects = interaction.Attributes["ForceImportAllObjects"] != null && (interaction.Attributes["ForceImportAllObjects"].Value.ToLowerInvariant() == "true");
			return true;
		}

		/// <summary>
		/// Returns false without importing when the catalogue lookup fails, with the reason in
		/// errors; otherwise returns true.
		/// </summary>
		public static bool ImportModule(KBModel model, string moduleName, DesignSystemFamily dsFamily, IList<ImportItem> objectsImplementedByModule, out List<string> errors)
		{
			string xpzModuleToImport;
			System.Version targetVersion;
			BaseCollection<string> objectsToRemove;
			string moduleDescription;
			bool forceImportAllObjects;
			if (!GetModuleInformationForInteraction(moduleName, dsFamily, out xpzModuleToImport, out targetVersion, out objectsToRemove, out moduleDescription, out forceImportAllObjects, out errors))
				return false;

			// When forceImportAllObjects is set, the ImportType already present in these options
			// is left unchanged.
			ImportOptions options = LanviRa.Utils.ImportExport.DoNotUpdateToolsImportOptions;
			if (!forceImportAllObjects)
			{
				// Overwrite only objects implemented by the module.
				options.ImportType = new ImportModuleImportType(objectsImplementedByModule);
			}
			options.AutomaticBackup = false;

			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.ImportingModule, moduleDescription));

			// The installing flag is set before the import so warnings about this module are
			// suppressed while it runs.
			StartInstallingModule(model, moduleName);

			BLServices.KnowledgeManager.ImportFile(xpzModuleToImport, model, options);

			RemoveDeprecatedObjects(objectsToRemove, model);

			// The installing flag is cleared and the version written only after the import and the
			// removals have finished. If an exception is thrown before this point, the stored
			// version keeps its old value.
			EndInstallingModule(model, moduleName);

			//Update version in Model Property according to current interaction
			SetModuleVersion(model, moduleName, dsFamily, targetVersion);

			return true;

		}

		/// <summary>
		/// With an empty list, no existing object in LanviRa.IntegrationProcedures is overwritten
		/// unless the catalogue forces importing all objects.
		/// </summary>
		public static bool ImportModule(KBModel model, string moduleName, DesignSystemFamily dsFamily, out List<string> errors)
		{
			return ModulesManager.ImportModule(model, moduleName, dsFamily, new List<ImportItem>(), out errors);
		}

		/// <summary>
		/// Each entry must be a GUID string, because new Guid throws on any other format. GUIDs
		/// with no matching object in the model are skipped, so running the removal again does no
		/// harm.
		/// </summary>
		public static void RemoveDeprecatedObjects(BaseCollection<string> objectsToRemove, KBModel model)
		{
			foreach (string guidObjToRemove in objectsToRemove)
			{
				EntityKey deprecatedObjKey = KBObject.GetKey(model, new Guid(guidObjToRemove));
				if (deprecatedObjKey != null)
				{
					KBObject deprecatedObj = KBObject.Get(model, deprecatedObjKey);
					if (deprecatedObj != null)
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.RemovingObjectFromModule, deprecatedObj.Name, deprecatedObj.Module.Name));
						deprecatedObj.Delete();
					}
				}
			}
		}


		/// <summary>
		/// Collects the inner text of each ObjectToRemove child of the interaction; returns an
		/// empty collection when there are none.
		/// </summary>
		public static BaseCollection<string> GetObjectsToRemove(XmlNode interaction)
		{
			BaseCollection<string> objectsToRemove = new BaseCollection<string>();
			XmlNodeList objectsToRemoveNodes = interaction.SelectNodes("ObjectToRemove");

			foreach (XmlNode objectToRemove in objectsToRemoveNodes)
			{
				objectsToRemove.Add(objectToRemove.InnerText);
			}
			return objectsToRemove;
		}


		public static string GetModuleXPZPath(XmlNode currentInteraction)
		{
			return currentInteraction.Attributes["Xpz"].Value;

		}

		/// <summary>
		/// Resolves the catalogue's Xpz attribute against the LanviRa folder under the packages
		/// path.
		/// </summary>
		public static string GetModuleXPZAbsolutePath(string xpzFileName)
		{
			return PathHelper.PackagesPath + @"\LanviRa\" + xpzFileName;
		}

		/// <summary>
		/// A null model or an absent property gives 0.0. The value must split on '|' into exactly
		/// two parts, and the first part must match the family ignoring case. So a value stored for
		/// a different family also reads as 0.0, which makes the module count as not installed for
		/// this family.
		/// </summary>
		public static Version GetModuleVersion(KBModel model, string moduleName, DesignSystemFamily dsFamily)
		{
			string currentModulePropertyValue = model?.GetPropertyValue<string>(ModulesManager.Module_PropertyName(moduleName));
			if (currentModulePropertyValue != null)
			{
				string[] moduleNameInTrainingAndVersion = currentModulePropertyValue.Split('|');
				if (moduleNameInTrainingAndVersion.Count() == 2 && moduleNameInTrainingAndVersion[0].Equals(dsFamily.ToString(), StringComparison.InvariantCultureIgnoreCase))
				{
					return new Version(moduleNameInTrainingAndVersion[1]);
				}
			}
			return ModulesManager.EmptyVersion;
		}


		/// <summary>
		/// Lists files named after the module in the LanviRa folder, keeping those that match
		/// "&lt;package name without extension&gt;_&lt;major&gt;.&lt;minor&gt;.xml". For example,
		/// with installed 1.2 and package Mod.xpz, the files Mod_1.3.xml, Mod_1.5.xml and
		/// Mod_2.0.xml give [1.3, 1.5]; 2.0 is dropped because its major differs. Sorting by Minor
		/// alone is enough because all kept versions share one major.
		/// </summary>
		public static List<Version> GetMinorVersionsAfterVersion(Version v, string moduleName, DesignSystemFamily dsFamily)
		{
			var versions = new List<Version>();
			var fileName = Path.GetFileNameWithoutExtension(GetModulePathForUXConfiguration(moduleName, dsFamily));
			Regex r = new Regex("^" + Regex.Escape(fileName) + @"_(?<versionName>[0-9]+\.[0-9]+).xml$", RegexOptions.IgnoreCase);
			foreach (string file in Directory.GetFiles(PathHelper.PackagesPath + @"\LanviRa\", moduleName + "*.xml"))
			{
				Match m = r.Match(Path.GetFileName(file));
				if (m.Success)
				{
					Version vFound = new Version(m.Groups["versionName"].Value);
					if (vFound.Major == v.Major && vFound.Minor > v.Minor)
					{
						versions.Add(vFound);
					}
				}
			}
			versions.Sort(new Comparison<Version>((v1, v2) => v1.Minor.CompareTo(v2.Minor)));
			return versions;
		}

		/// <summary>
		/// The module and its interaction must exist in the catalogue; a missing one makes
		/// GetModuleXPZPath throw.
		/// </summary>
		private static string GetModulePathForUXConfiguration(string moduleName, DesignSystemFamily dsFamily)
		{
			XmlNode xmlModuleNode = GetModuleNode(moduleName);
			XmlNode interaction = GetInteractionNode(xmlModuleNode, dsFamily);
			return GetModuleXPZPath(interaction);
		}

		/// <summary>
		/// For example package Mod.xpz and version 1.3 give "Mod_1.3.xml" in the LanviRa folder,
		/// the same naming GetMinorVersionsAfterVersion matches.
		/// </summary>
		private static string GetModuleMinorVersionUpgradePathForUXConfiguration(string moduleName, DesignSystemFamily dsFamily, Version v)
		{
			string moduleFileName = Path.GetFileNameWithoutExtension(GetModulePathForUXConfiguration(moduleName, dsFamily));
			return PathHelper.PackagesPath + @"\LanviRa\" + moduleFileName + "_" + v.ToString().Trim() + ".xml";
		}

		private static object GetModuleDescription(string moduleName)
		{
			return GetModuleDescription(GetModuleNode(moduleName));
		}

		/// <summary>
		/// Gives the same result as IsModuleInstalled: any stored version other than 0.0 for this
		/// family counts as imported.
		/// </summary>
		private static bool ModuleIsImported(KBModel model, string m, DesignSystemFamily dsFamily)
		{
			return GetModuleVersion(model, m, dsFamily) != System.Version.Parse("0.0");
		}

		/// <summary>
		/// GAMIntegration minor updates apply only when the model's EnableIntegratedSecurity
		/// property is true; every other module has no precondition.
		/// </summary>
		private static bool CheckModuleMinorUpdatePreConditions(KBModel model, string moduleName)
		{
			if (moduleName == ModulesManager.GAMINTEGRATION_MODULENAME)
				return model.GetPropertyValue<bool>("EnableIntegratedSecurity");
			return true;
		}

		/// <summary>
		/// Always false for server knowledge bases and after the automatic check has already run.
		/// Minor updates count here even though CheckForModuleAutomaticUpdates does not apply them;
		/// UpgradeModuleMinorVersions does.
		/// </summary>
		public static bool ShouldUpdateAnyModule(KBModel model, DesignSystemFamily dsFamily)
		{
			return
				!Context.GetIsServerKnowledgeBase(model) &&
				CheckForMandatoryOrAutomaticUpdates &&
				(
					MandatoryModulesToUpgrade(model, dsFamily).Any() 
					|| AutomaticModulesToUpgrade(model, dsFamily).Any() 
					|| ModulesWithMinorUpdates(model, dsFamily).Any()
				);
		}

		public static IEnumerable<string> MandatoryModulesToUpgrade(KBModel model, DesignSystemFamily dsFamily)
		{
			// A module that was never imported reads as 0.0 and so counts as outdated, which means
			// mandatory modules get installed, not only upgraded.
			return allModules.Where(m => !IsModuleUpToDate(model, m, dsFamily) && ModulesManager.IsMandatoryModule(m));
		}

		public static IEnumerable<string> AutomaticModulesToUpgrade(KBModel model, DesignSystemFamily dsFamily)
		{
			// Only modules already imported for this family qualify, and only when their
			// interaction has AutomaticUpdate="true".
			return allModules.Where(m => ModuleIsImported(model, m, dsFamily) && !IsModuleUpToDate(model, m, dsFamily) && ShouldForceModuleUpdate(m, dsFamily));
		}

		public static IEnumerable<string> ModulesWithMinorUpdates(KBModel model, DesignSystemFamily dsFamily)
		{
			return allModules.Where(m =>
			ModuleIsImported(model, m, dsFamily) &&
			!IsModuleUpToDate(model, m, dsFamily) &&
			CheckModuleMinorUpdatePreConditions(model, m) &&
			GetMinorVersionsAfterVersion(GetModuleVersion(model, m, dsFamily), m, dsFamily).Any());
		}

		/// <summary>
		/// Mandatory modules are handled before automatic ones. The flag is then cleared, so later
		/// calls do nothing until ResetMandatoryOrAutomaticUpdatesCache.
		/// </summary>
		public static void CheckForModuleAutomaticUpdates(KBModel model, DesignSystemFamily dsFamily)
		{
			if (CheckForMandatoryOrAutomaticUpdates && !Context.GetIsServerKnowledgeBase(model))
			{
				UpgradeMandatoryModules(model, dsFamily);
				AutomaticUpgradeModuleVersions(model, dsFamily);
				CheckForMandatoryOrAutomaticUpdates = false;
			}
		}

		/// <summary>
		/// Runs at most once per model. The candidates are modules installed for this family,
		/// outdated, and marked WarnIfNotUpTodate; modules whose import is in progress are skipped.
		/// </summary>
		public static void WarnInfModueIsNotUpToDate(KBModel model, DesignSystemFamily dsFamily, IOutputService output)
		{
			if (WarningsShown.Contains(model))
				return;
			WarningsShown.Add(model);
			foreach (string m in allModules.Where(m => IsModuleInstalled(model, m, dsFamily) && !IsModuleUpToDate(model, m, dsFamily) && WarnIfNotUpToDateModule(m)))
			{
				if (!IsModuleInstalling(model, m))
				{
					WarnModuleNotUpToDate(m, output);
				}
			}
		}

		/// <summary>
		/// A WikiPage attribute that parses as an integer adds a link position to the warning;
		/// otherwise the warning carries only the message.
		/// </summary>
		private static void WarnModuleNotUpToDate(string moduleName, IOutputService output)
		{
			XmlNode moduleNode = GetModuleNode(moduleName);
			string wikiPageId = moduleNode.Attributes["WikiPage"]?.Value;
			int page;
			if (wikiPageId != null && Int32.TryParse(wikiPageId, out page))
			{
				var error = new OutputError(string.Format(LanviRa.Resources.Messages.WarningModuleIsNotUpToDate, GetModuleDescription(moduleNode)), Artech.Common.Diagnostics.MessageLevel.Warning,
					new Artech.Common.Location.IPosition[] { new Artech.Common.Location.UrlPosition(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(page), LanviRa.Resources.Messages.MoreInformation) }
				);
				output.Add(error);
			}
			else
			{
				var error = new OutputError(string.Format(LanviRa.Resources.Messages.WarningModuleIsNotUpToDate, GetModuleDescription(moduleNode)), Artech.Common.Diagnostics.MessageLevel.Warning);
				output.Add(error);
			}
		}

		/// <summary>
		/// The attribute name must match exactly as written here; its value is compared to "true"
		/// ignoring case.
		/// </summary>
		private static bool WarnIfNotUpToDateModule(string moduleName)
		{
			XmlNode moduleNode = GetModuleNode(moduleName);

			if (moduleNode == null)
			{
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.ModuleNotFound, moduleName));
				return false;
			}
			if ((moduleNode.Attributes["WarnIfNotUpTodate"] != null) && (moduleNode.Attributes["WarnIfNotUpTodate"].Value.ToLowerInvariant() == "true"))
			{
				return true;
			}
			return false;
		}

		private static void UpgradeMandatoryModules(KBModel model, DesignSystemFamily dsFamily)
		{
			foreach (string m in MandatoryModulesToUpgrade(model, dsFamily))
			{
				TryToUpgradeModule(model, m, false, dsFamily);
			}
		}

		private static bool IsMandatoryModule(string moduleName)
		{
			XmlNode moduleNode = GetModuleNode(moduleName);
			if (moduleNode == null)
			{
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.ModuleNotFound, moduleName));
				return false;
			}
			// A missing Mandatory attribute gives null, which is not equal to "true", so the
			// module is treated as optional.
			return (moduleNode.Attributes["Mandatory"]?.Value.ToLowerInvariant() == "true");
		}

		/// <summary>
		/// The up-to-date check is repeated inside the writer lock because another task may have
		/// imported the module first. With setIsImporting true, the call returns without importing
		/// if another automatic import is already in progress, and otherwise holds IsImporting
		/// around the import. Errors from the import are not reported here.
		/// </summary>
		private static void TryToUpgradeModule(KBModel model, string moduleName, bool setIsImporting, DesignSystemFamily dsFamily)
		{
			using (var writeLock = WriteLock.GetWriterLock(model, true))
			{
				if (!IsModuleUpToDate(model, moduleName, dsFamily))
				{
					if (setIsImporting && IsImporting)
					{
						return;
					}
					if (setIsImporting)
						IsImporting = true;
					ImportKnownModule(model, moduleName, dsFamily);
					if (setIsImporting)
						IsImporting = false;
				}
			}
		}

		/// <summary>
		/// The three named modules pass their own lists of implemented objects; BasicModuleObjects,
		/// UserControls and any other name get an empty list. The error list is ignored.
		/// </summary>
		private static void ImportKnownModule(KBModel model, string moduleName, DesignSystemFamily dsFamily)
		{
			List<string> list;
			switch (moduleName)
			{
				case ModulesManager.USERPREFERENCESMODULE_MODULENAME:
					ModulesManager.ImportModule(model, moduleName, dsFamily, UserPreferencesModuleHelper.ObjectsImplementedByModule, out list);
					break;
				case ModulesManager.COLLABORATIONMODULE_MODULENAME:
					ModulesManager.ImportModule(model, moduleName, dsFamily, CollaborationModuleHelper.ObjectsImplementedByModule, out list);
					break;
				case ModulesManager.GAMINTEGRATION_MODULENAME:
					ModulesManager.ImportModule(model, moduleName, dsFamily, GAMIntegrationModuleHelper.ObjectsImplementedByModule, out list);
					break;
				default:
					ModulesManager.ImportModule(model, moduleName, dsFamily, out list);
					break;

			}
		}

		private static void AutomaticUpgradeModuleVersions(KBModel model, DesignSystemFamily dsFamily)
		{
			// Skipped entirely while an automatic import is already in progress.
			if (!IsImporting)
			{
				foreach (string m in AutomaticModulesToUpgrade(model, dsFamily))
				{
					TryToUpgradeModule(model, m, true, dsFamily);
				}
			}
		}

		private static bool ShouldForceModuleUpdate(string moduleName, DesignSystemFamily dsFamily)
		{
			XmlNode moduleNode = GetModuleNode(moduleName);
			var node = GetInteractionNode(moduleNode, dsFamily);
			// A missing module, interaction or attribute all give false.
			return (node?.Attributes["AutomaticUpdate"]?.Value.ToLowerInvariant() == "true");
		}

		/// <summary>
		/// The minor versions are first computed outside the lock, then recomputed inside it after
		/// checking that another task has not already brought the module up to date. They are
		/// imported in ascending order and only the last one is stored; for example installed 1.2
		/// with files 1.3 and 1.5 imports 1.3 then 1.5 and stores 1.5. Unlike ImportModule, no
		/// installing flag is set and no objects are removed.
		/// </summary>
		public static void UpgradeModuleMinorVersions(KBModel model, DesignSystemFamily dsFamily)
		{
			foreach (string m in ModulesWithMinorUpdates(model, dsFamily))
			{
				List<Version> versionsToImport = GetMinorVersionsAfterVersion(GetModuleVersion(model, m, dsFamily), m, dsFamily);
				if (versionsToImport.Any())
				{
					using (var writeLock = WriteLock.GetWriterLock(model, true))
					{
						if (IsModuleUpToDate(model, m, dsFamily))
						{
							// It could be imported by other task.
							continue;
						}
						versionsToImport = GetMinorVersionsAfterVersion(GetModuleVersion(model, m, dsFamily), m, dsFamily);
						foreach (Version v in versionsToImport)
						{
							ImportMinorVersion(model, m, dsFamily, v);
						}
						if (versionsToImport.Any())
						{
							SetModuleVersion(model, m, dsFamily, versionsToImport.Last());
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the module filter with an empty object list, so no existing object in
		/// LanviRa.IntegrationProcedures is overwritten.
		/// </summary>
		private static void ImportMinorVersion(KBModel model, string moduleName, DesignSystemFamily dsFamily, Version v)
		{
			string xpzModuleToImport = ModulesManager.GetModuleMinorVersionUpgradePathForUXConfiguration(moduleName, dsFamily, v);
			ImportOptions options = LanviRa.Utils.ImportExport.DoNotUpdateToolsImportOptions;
			options.ImportType = new ImportModuleImportType();
			options.AutomaticBackup = false;
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.ImportingModule, GetModuleDescription(moduleName)));
			BLServices.KnowledgeManager.ImportFile(xpzModuleToImport, model, options);
		}

		internal static bool IsModuleInstalled(KBModel model, string moduleName, DesignSystemFamily dsFamily)
		{
			return  GetModuleVersion(model, moduleName, dsFamily) != ModulesManager.EmptyVersion;
		}
	}
}
