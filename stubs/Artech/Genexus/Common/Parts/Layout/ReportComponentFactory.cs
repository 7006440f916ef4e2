// Stand-in for the host IDE SDK: makes a new report control of the same kind as a control of a layout definition.
namespace Artech.Genexus.Common.Parts.Layout
{
    public static class ReportComponentFactory
    {
        /// <summary>A label or an attribute copied from the template (its name, position and contents); any other element as a plain element at its place.</summary>
        public static IReportComponent CreateComponent(IReportComponent template)
        {
            if (template is ReportLabel)
                return new ReportLabel(template);
            if (template is ReportAttribute)
                return new ReportAttribute(template);
            return new ReportElement { Name = template.Name, X = template.X, Y = template.Y, Width = template.Width, Height = template.Height };
        }
    }
}
