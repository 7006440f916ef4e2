// Stand-in for the host IDE SDK: the conditions part of an object.
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000107")]
    public class ConditionsPart : SourcePart
    {
        public ConditionsPart(KBObject obj) : base(obj) { }
    }
}
