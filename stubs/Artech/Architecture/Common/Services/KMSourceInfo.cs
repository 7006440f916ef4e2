// Stand-in for the host IDE SDK: information about the knowledge base an export file came from.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class KMSourceInfo
    {
        public string KBName { get; set; }
    }
}
