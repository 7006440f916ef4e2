// Stand-in for the host IDE SDK: a band (print block) of a report layout and its controls.
using System;
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts.Layout
{
    public interface IReportBand
    {
        string Name { get; set; }
        int Height { get; set; }
        IList<IReportComponent> Controls { get; }
    }
}
