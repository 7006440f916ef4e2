/*
 * Runs User Preferences module checks and imports through ModulesManager, taking the design-system
 * family from the model's general settings so callers pass only the model. Importing passes the
 * module's own procedure list, so these are the only integration procedures it overwrites.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using static LanviRa.Utils.ImportExport;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Wrappers for the User Preferences module that use the model's configured design-system
	/// family.
	/// </summary>
	public static class UserPreferencesModuleHelper
	{
		/// <summary>
		/// True once a version is recorded for the current family; one recorded under another
		/// family counts as not installed.
		/// </summary>
		public static bool IsModuleInstalled(KBModel model)
		{
			return ModulesManager.IsModuleInstalled(model, ModulesManager.USERPREFERENCESMODULE_MODULENAME, SELDAZOGeneralSettings.Get(model).DesignSystemFamily);

		}

		/// <summary>
		/// Also true when the catalogue lists no entry for this family.
		/// </summary>
		public static bool IsVersionUpdated(KBModel model)
		{
			return ModulesManager.IsModuleUpToDate(model, ModulesManager.USERPREFERENCESMODULE_MODULENAME, (SELDAZOGeneralSettings.Get(model)).DesignSystemFamily);
		}

		/// <summary>
		/// Returns false with the catalogue error in errors when the module or family entry is
		/// missing.
		/// </summary>
		public static bool UpdateVersion(KBModel model, out List<string> errors)
		{
			return ModulesManager.ImportModule(model, ModulesManager.USERPREFERENCESMODULE_MODULENAME,
				DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)),
				ObjectsImplementedByModule, out errors);
		}

		/// <summary>
		/// Integration procedures owned by this module; imports overwrite only these among the
		/// integration procedures.
		/// </summary>
		public static readonly ImportItem[] ObjectsImplementedByModule = new ImportItem[]
		{
			new IntegrationModuleItem(ObjClass.Procedure, "GetGridViews"),
			new IntegrationModuleItem(ObjClass.Procedure, "LoadGridView"),
			new IntegrationModuleItem(ObjClass.Procedure, "SaveCurrentGridView"),
			new IntegrationModuleItem(ObjClass.Procedure, "DeleteGridView")

		};
	}
}
