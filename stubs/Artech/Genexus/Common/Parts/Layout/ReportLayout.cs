// Stand-in for the host IDE SDK: a report layout: paper and print blocks (bands).
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Properties;

namespace Artech.Genexus.Common.Parts.Layout
{
    public class ReportLayout
    {
        private readonly List<IReportBand> m_bands = new List<IReportBand>();

        public ReportLayout(KBObject obj)
        {
            KBObject = obj;
        }

        public KBObject KBObject { get; }
        public int PaperWidth { get; set; }
        public RPT_LAYOUT.PaperSize_Enum PaperSize { get; set; } = RPT_LAYOUT.PaperSize_Enum.A4;
        public RPT_LAYOUT.PaperOrientation_Enum PaperOrientation { get; set; } = RPT_LAYOUT.PaperOrientation_Enum.Portrait;
        public IList<IReportBand> ReportBands => m_bands;

        public void AddBand(IReportBand band)
        {
            if (band is IReportComponent component)
                component.KBObject = KBObject;
            m_bands.Add(band);
        }

        public void ClearBands() => m_bands.Clear();
    }
}
