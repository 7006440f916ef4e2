// Stand-in for the host IDE SDK: options of an export.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class ExportOptions
    {
        public DependencyType DependencyType { get; set; }
        public bool ExportCurrentVersion { get; set; }
        public DependenciesTypes References { get; set; }
        public bool IncludeGeneXusMessages { get; set; }
        public bool IncludeUntranslatedMessages { get; set; } = true;
    }
}
