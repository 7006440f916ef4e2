// Stand-in for the host IDE SDK: information about an export file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class KMFileInfo
    {
        public string FileName { get; set; }
    }
}
