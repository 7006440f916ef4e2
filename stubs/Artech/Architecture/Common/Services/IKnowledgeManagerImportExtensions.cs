// Stand-in for the host IDE SDK: helpers on an import.
using Artech.Architecture.BL.Framework.Services;

namespace Artech.Architecture.Common.Services
{
    public static class IKnowledgeManagerImportExtensions
    {
        /// <summary>An import made by team development (a bring-changes) rather than from a file.</summary>
        public static bool IsTeamDevImport(this IKnowledgeManagerImport import) => import != null && import.IsTeamDev;
    }
}
