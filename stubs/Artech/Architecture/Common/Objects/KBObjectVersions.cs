// Stand-in for the host IDE SDK: an object's versions, newest first. The stand-in's knowledge base keeps one
// version of each object, the current one.
using System.Collections.Generic;

namespace Artech.Architecture.Common.Objects
{
    public static class KBObjectVersions
    {
        public static IEnumerable<KBObject> GetVersionsDescendent(this KBObject obj)
        {
            yield return obj;
        }
    }
}
