// Stand-in for the host IDE SDK: a label (fixed text) in a report layout, made from a control of a layout definition.
using System.Drawing;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common.Parts.Layout
{
    public class ReportLabel : ReportElement
    {
        private readonly int m_templateWidth;

        /// <summary>Takes the template's name and position.</summary>
        public ReportLabel(IReportComponent template)
        {
            Name = template.Name;
            X = template.X;
            Y = template.Y;
            Width = m_templateWidth = template.Width;
            Height = template.Height;
            if (template is ReportLabel same)
            {
                Text = same.Text;
                Alignment = same.Alignment;
                Font = same.Font;
            }
        }

        public string Text { get; set; }
        public Alignment Alignment { get; set; } = Alignment.VERTICAL_CENTER | Alignment.LEFT;
        public Font Font { get; set; } = SystemFonts.DefaultFont;

        /// <summary>Sets a property back to the value it was made with (RPT_WIDTH: the template's width).</summary>
        public void ResetProperty(string name)
        {
            if (name == "RPT_WIDTH")
                Width = m_templateWidth;
        }
    }
}
