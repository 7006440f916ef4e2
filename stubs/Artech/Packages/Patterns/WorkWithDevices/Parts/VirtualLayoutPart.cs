// Stand-in for the host IDE SDK: the layout of a smart devices panel, as source text.
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Artech.Packages.Patterns.WorkWithDevices.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000033")]
    public class VirtualLayoutPart : SourcePart
    {
        /// <summary>A part made for an object that already has one reads the layout of the object's part.</summary>
        public VirtualLayoutPart(KBObject obj) : base(obj)
        {
            Source = obj?.Parts.Get<VirtualLayoutPart>()?.Source ?? string.Empty;
        }
    }
}
