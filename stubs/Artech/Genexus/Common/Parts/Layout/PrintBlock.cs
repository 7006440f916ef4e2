// Stand-in for the host IDE SDK: a print block of a report layout: a band holding controls.
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts.Layout
{
    public class PrintBlock : IReportBand, IReportComponent
    {
        public string Name { get; set; }
        private string m_internalName;

        /// <summary>The name the layout knows the element by (its name unless set).</summary>
        public string InternalName { get => m_internalName ?? Name; set => m_internalName = value; }
        public KBObject KBObject { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public IList<IReportComponent> Controls { get; } = new List<IReportComponent>();
        public int Id { get; set; }

        /// <summary>Adds a control to the band.</summary>
        public void AddChild(IReportComponent child) => Controls.Add(child);
    }
}
