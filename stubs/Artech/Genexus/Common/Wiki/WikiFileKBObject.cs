// Stand-in for the host IDE SDK: a file object of the knowledge base (documentation file).
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Wiki
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000031")]
    public class WikiFileKBObject : KBObject
    {
        public WikiFileKBObject(KBModel model) : base(model) { }
    }
}
