// Stand-in for the host IDE SDK: the ids of the host's own business-layer packages (as found in export files).
using System;

namespace Artech.Genexus.Common.Packages
{
    public static class BLPackageGuid
    {
        public static readonly Guid GenexusBL = new Guid("a2cc3ac2-2a4c-4f12-8c0e-7f7c8a0b1a01");
        public static readonly Guid Patterns = new Guid("a2cc3ac2-2a4c-4f12-8c0e-7f7c8a0b1a02");
    }
}
