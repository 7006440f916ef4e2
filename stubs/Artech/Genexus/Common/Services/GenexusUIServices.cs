// Stand-in for the host IDE SDK: the GeneXus-specific UI services.
namespace Artech.Genexus.Common.Services
{
    public static class GenexusUIServices
    {
        public static SelectAttributeVariableService SelectAttributeVariable { get; set; } = new SelectAttributeVariableService();
    }
}
