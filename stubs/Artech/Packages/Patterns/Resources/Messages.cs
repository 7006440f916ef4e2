// Stand-in for the host IDE SDK: the patterns package's messages.
using System;

namespace Artech.Packages.Patterns.Resources
{
    public static class Messages
    {
        public static string FormatImportingResource(string file, Version version) => string.Format("Importing resource '{0}' (version {1})...", file, version);
        public static string FormatSavingObject(string name) => string.Format("Saving '{0}'... ", name);
        public static string FormatSavingObjectRenamed(string name, string renamedFrom) => string.Format("Saving '{0}' (formerly '{1}')... ", name, renamedFrom);
        public static string FormatSaveFailedDetails(string message, string innerMessage) => string.IsNullOrEmpty(innerMessage) ? message : string.Format("{0} ({1})", message, innerMessage);
        public static string SaveForced => "(save forced) ";
        public static string SaveSucceeded => "done";
        public static string SaveSkipped => "unchanged, not saved";
        public static string SaveFailed => "failed";
    }
}
