// Stand-in for the host IDE SDK: options for reading the contents of an export file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Services
{
    public class ExploreExportOptions
    {
        public static ExploreExportOptions Default => new ExploreExportOptions();
    }
}
