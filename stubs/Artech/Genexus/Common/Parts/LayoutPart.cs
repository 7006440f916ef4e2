// Stand-in for the host IDE SDK: the layout part of a procedure (its report layout).
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.Layout;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000020")]
    public class LayoutPart : KBObjectPart
    {
        public LayoutPart(KBObject obj) : base(obj)
        {
            Layout = new ReportLayout(obj);
        }

        public ReportLayout Layout { get; }
    }
}
