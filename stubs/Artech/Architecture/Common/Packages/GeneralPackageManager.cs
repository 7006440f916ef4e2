// Stand-in for the host IDE SDK: access to the package manager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Packages
{
    public static class GeneralPackageManager
    {
        public static PackageManager Manager => PackageManager.Manager;
    }
}
