/*
 * Reports whether a report is generated, its qualified name and its arguments.
 */
namespace Jalnora.SELDAZO.Common
{
    public interface IReportGenerator
    {
        bool GeneratesReport { get; }
        string QualifiedReportName { get; }

        string GetReportArguments(bool xx);
    }
}
