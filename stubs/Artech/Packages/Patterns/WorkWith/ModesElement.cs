// Stand-in for the host IDE's own Work With pattern: the modes of a grid (each "true", "false" or "default", with its condition).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ModesElement : WorkWithInstanceElement
    {
        public ModesElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Insert => Str("Insert");
        public string Update => Str("Update");
        public string Delete => Str("Delete");
        public string Display => Str("Display");
        public string Export => Str("Export");
        public string InsertCondition => Str("InsertCondition");
        public string UpdateCondition => Str("UpdateCondition");
        public string DeleteCondition => Str("DeleteCondition");
        public string DisplayCondition => Str("DisplayCondition");
        public string ExportCondition => Str("ExportCondition");
    }
}
