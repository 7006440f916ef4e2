// Stand-in for the host IDE SDK: a dependency of an export file on a package resource.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class KBObjectDependency
    {
        public Guid Package { get; set; }
        public string Type { get; set; }
        public string Id { get; set; }
    }
}
