// Stand-in for the host IDE SDK: the GeneXus-specific UI services.
namespace Artech.Genexus.Common.Services
{
    public static class GenexusUIServices
    {
        public static SelectAttributeVariableService SelectAttributeVariable { get; set; } = new SelectAttributeVariableService();

        public static SelectImageService SelectImage { get; set; } = new SelectImageService();

        /// <summary>The IDE's build service (null while none is available).</summary>
        public static IBuildService Build { get; set; } = new BuildService();

        public static bool IsBuildAvailable => Build != null;
    }
}
