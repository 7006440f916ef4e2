// Stand-in for the host IDE SDK: a control of a report layout (label, attribute …) with its id and position.
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts.Layout
{
    public class ReportElement : IReportComponent
    {
        public int Id { get; set; }
        public string Name { get; set; }
        private string m_internalName;

        /// <summary>The name the layout knows the element by (its name unless set).</summary>
        public string InternalName { get => m_internalName ?? Name; set => m_internalName = value; }
        public KBObject KBObject { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
