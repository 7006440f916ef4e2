// Stand-in for the host IDE SDK: a resource (an export file) that a pattern definition ships, with its version and when it is imported into a model.
using System;

namespace Artech.Packages.Patterns.Definition
{
    public class PatternResource
    {
        public PatternResource(PatternDefinition definition, string id, string file, Version version, PatternResourceImportTime importTime)
        {
            Definition = definition;
            Id = id;
            File = file;
            Version = version;
            ImportTime = importTime;
        }

        public PatternDefinition Definition { get; }
        public string Id { get; }
        /// <summary>The file, relative to the pattern definition's folder.</summary>
        public string File { get; }
        public Version Version { get; }
        public PatternResourceImportTime ImportTime { get; }

        /// <summary>Whether the resource is imported at that time.</summary>
        public bool NeedImportResource(PatternResourceImportTime time) => ImportTime == time;
    }
}
