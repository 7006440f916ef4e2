// Written for the gap: no file declared Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridContainerClassesHelper; its caller
// (part 006's GridNode.ApplyFreezeColumnTitles) writes the code that, at run time, keeps the freeze-column-titles theme class
// in the grid container's class collection while the user's freeze setting is on.
using System.Text;
using Jalnora.SELDAZO.Common.ThemesManagment;

namespace Jalnora.SELDAZO.Common.CommonGenerationHelpers
{
    public static class GridContainerClassesHelper
    {
        public static void AppendFreezeColumnTitlesInRuntime(StringBuilder sb, string freezeVariableName, string classCollectionVariableName)
        {
            string indexOf = $"&{classCollectionVariableName}.IndexOf(\"{ThemeClasses.FreezeColumnTitles}\")";
            sb.AppendLine($"If &{freezeVariableName}");
            sb.AppendLine($"\tIf {indexOf} = 0");
            sb.AppendLine($"\t\t&{classCollectionVariableName}.Add(\"{ThemeClasses.FreezeColumnTitles}\")");
            sb.AppendLine("\tEndIf");
            sb.AppendLine($"Else");
            sb.AppendLine($"\tIf {indexOf} > 0");
            sb.AppendLine($"\t\t&{classCollectionVariableName}.Remove({indexOf})");
            sb.AppendLine("\tEndIf");
            sb.AppendLine("EndIf");
        }
    }
}
