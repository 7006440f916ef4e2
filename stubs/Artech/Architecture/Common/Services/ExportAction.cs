// Stand-in for the host IDE SDK: an action recorded in an export file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class ExportAction
    {
        public string Name { get; set; }
    }
}
