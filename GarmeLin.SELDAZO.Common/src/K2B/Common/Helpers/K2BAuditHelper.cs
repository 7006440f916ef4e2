/*
 * Helpers for the audit integration: reading a transaction's "Has audit" property, checking for
 * the audit history web panel, importing basic audit objects from packaged files, and reporting
 * the audit package's install state and version. The import methods return false with a formatted
 * message in errorMessage when a required file is missing.
 */
using System;
using System.IO;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.Helpers
{
	using LanviRa.Resources;
using Context = LanviRa.Utils.Context;

	public static class K2BAuditHelper
    {
        /// <summary>
        /// Returns false when the property is absent; otherwise the value is cast to bool, which
        /// throws for a non-bool value.
        /// </summary>
        public static bool HasAudit(Transaction trn)
        {
            var prop = trn.GetProperty("Has audit");
            if (prop == null) return false;
            return (bool)prop.Value;
        }
        /// <summary>
        /// Imports the export files in order and stops at the first missing path, so files imported
        /// before it stay imported.
        /// </summary>
        public static bool ImportK2BAuditBasicObjectsIfNeeded(KBModel model, out string errorMessage)
        {
	        errorMessage = string.Empty;
            foreach (var path in Context.SELDAZOAuditEntityTabExports())
            {
                if (!File.Exists(path))
                {
                    errorMessage = string.Format(Messages.HistoryComponentPathToImportNotFound, path);
                    return false;
                }
                
                ImportExport.ImportXPZ(path, model, ImportExport.DoNotUpdateToolsImportOptions);
            }

	        return true;
        }

		public static bool ImportK2BAudit5_BasicObjects(KBModel model, out string errorMessage)
		{
			errorMessage = string.Empty;

			// Imports only when the K2BAuditHistory web panel is missing from the model.
			if (!CheckBasicObjects_K2BAudit5(model))
			{
				var importOptions = ImportExport.DoNotUpdateToolsImportOptions;
				importOptions.AutomaticBackup = false;
				importOptions.ImportType = ImportType.AllObjects;
				var fileToImport = Path.Combine(PathHelper.PackagesPath, @"LanviRa\Audit\LanviRaIntegration.xml");

				if (File.Exists(fileToImport))
				{
					BLServices.KnowledgeManager.ImportFile(fileToImport, model, importOptions);
					return true;
				}
				 errorMessage = string.Format(Messages.HistoryComponentPathToImportNotFound, fileToImport);
				return false;
			}

			return true;
		}
		
		public static bool CheckBasicObjects_K2BAudit5(KBModel model)
		{
			var configureAuditCoreWebPanel = WebPanel.Get(model, new QualifiedName("K2BAuditHistory"));
			if (configureAuditCoreWebPanel == null)
			{
				return false;
			}

			return true;
		}

		public static Version GetK2BAuditVersion()
		{
			// The Version(string) constructor throws when the package version text is not in a
			// parsable version format.
			return new Version(Context.AuditPackage.Version);
		}

		public static bool CheckK2BAuditInstalled()
		{
			return Context.AuditPackage != null && Context.AuditPackage.IsInstalled;
		}
    }
}
