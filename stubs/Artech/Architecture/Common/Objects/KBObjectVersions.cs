// Stand-in for the host IDE SDK: an object's versions (GetVersions: the object as last saved in each version of the knowledge base),
// newest first.
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    public static class KBObjectVersions
    {
        public static IEnumerable<KBObject> GetVersionsDescendent(this KBObject obj) => obj.GetVersions().OrderByDescending(o => o.VersionId);
    }
}
