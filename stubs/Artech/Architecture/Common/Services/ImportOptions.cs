// Stand-in for the host IDE SDK: options of an import.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class ImportOptions
    {
        public enum ObjectIdentityType { KeepObjectIds, NewObjectIds }
        public enum ThemeClassConflict { Overwrite, Keep, IgnoreClass }
        public enum ThemeOptions { ImportResources, DoNotImportResources, DoNotUpdateTheme, Nothing }
        public enum LanguageTranslationOptions { DoNotImport, Import }

        public static ImportOptions NoBackup => new ImportOptions { AutomaticBackup = false };

        /// <summary>New options with every default value.</summary>
        public static ImportOptions Default => new ImportOptions();

        public bool AllowCreateModuleObject { get; set; } = true;
        public bool AllowCreateParentObjects { get; set; } = true;
        public bool AllowMissingCategories { get; set; }
        public bool AllowOverrideNonInterface { get; set; }
        public bool AutomaticBackup { get; set; } = true;
        public bool AutomaticRollbackOnCancel { get; set; }
        public ThemeClassConflict ClassConflicts { get; set; }
        public bool FailIfCantDelete { get; set; }
        public ObjectIdentityType IdentityType { get; set; }
        public object ImageOptions { get; set; }
        public ImportType ImportType { get; set; } = ImportType.AllObjects;
        public LanguageTranslationOptions LanguageTranslations { get; set; }
        public ObjectIdentityType ModelsIdentityType { get; set; }
        public System.Diagnostics.TraceLevel OutputLevel { get; set; }
        public bool RedefineExternalPrograms { get; set; }
        public bool RollBackOnError { get; set; }
        public bool SaveInterfaces { get; set; }
        public Artech.Common.Properties.PropertiesObject Settings { get; set; }
        public bool ShowPropertiesErrors { get; set; }
        public bool TableIndexes { get; set; }
        public bool TableStructure { get; set; }
        public ThemeOptions ThemeImportBehavior { get; set; }
        public object UserCredentials { get; set; }
    }
}
