// Stand-in for the host IDE SDK: the rules of a smart devices panel, as source text.
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Artech.Packages.Patterns.WorkWithDevices.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000032")]
    public class VirtualRulesPart : SourcePart
    {
        /// <summary>A part made for an object that already has one reads the rules of the object's part.</summary>
        public VirtualRulesPart(KBObject obj) : base(obj)
        {
            Source = obj?.Parts.Get<VirtualRulesPart>()?.Source ?? string.Empty;
        }
    }
}
