// Stand-in for the host IDE SDK: the events of a smart devices panel, as source text.
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Artech.Packages.Patterns.WorkWithDevices.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000031")]
    public class VirtualEventsPart : SourcePart
    {
        /// <summary>A part made for an object that already has one reads the events of the object's part.</summary>
        public VirtualEventsPart(KBObject obj) : base(obj)
        {
            Source = obj?.Parts.Get<VirtualEventsPart>()?.Source ?? string.Empty;
        }
    }
}
