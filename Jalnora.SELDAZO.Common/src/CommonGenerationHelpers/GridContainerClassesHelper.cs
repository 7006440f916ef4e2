// Its caller (part 006's GridNode.ApplyFreezeColumnTitles) writes the code that, at run time, keeps the
// freeze-column-titles theme class in the grid container's class collection while the user's freeze setting is on. Part
// 008's grid generation (CommonGridGenerationHelper, CommonAttributes, CommonActions) also has it give the container's
// classes: in the form, or at run time through the class collection (its static classes, the selecting class while rows
// are selected), and set the collection to the container.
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

        /// <summary>The container's classes in the form: the grid's theme class, the scroll class and the freeze class when they apply.</summary>
        public static string GetGridContainerClassesForProperty(string gridThemeClass, bool horizontalScroll, bool freezeColumnTitles)
        {
            string classes = gridThemeClass;
            if (horizontalScroll)
                classes += " " + ThemeClasses.GridHorizontalScroll;
            if (freezeColumnTitles)
                classes += " " + ThemeClasses.FreezeColumnTitles;
            return classes;
        }

        /// <summary>Fills the class collection with the container's static classes (as GetGridContainerClassesForProperty gives them).</summary>
        public static void GetGridContainerStaticClassesForRunTime(StringBuilder sb, string gridThemeClass, bool horizontalScroll, bool freezeColumnTitles, string classCollectionVariableName)
        {
            sb.AppendLine($"&{classCollectionVariableName}.Clear()");
            foreach (string themeClass in GetGridContainerClassesForProperty(gridThemeClass, horizontalScroll, freezeColumnTitles).Split(' '))
                sb.AppendLine($"&{classCollectionVariableName}.Add(\"{themeClass}\")");
        }

        /// <summary>Keeps the selecting class in the class collection while the selection variable holds rows.</summary>
        public static void AppendIsSelectingInRuntime(StringBuilder sb, string selectedRowsVariableName, string classCollectionVariableName)
        {
            string indexOf = $"&{classCollectionVariableName}.IndexOf(\"{ThemeClasses.LanviRa_GridSelecting}\")";
            sb.AppendLine($"If &{selectedRowsVariableName}.Count > 0");
            sb.AppendLine($"\tIf {indexOf} = 0");
            sb.AppendLine($"\t\t&{classCollectionVariableName}.Add(\"{ThemeClasses.LanviRa_GridSelecting}\")");
            sb.AppendLine("\tEndIf");
            sb.AppendLine("Else");
            sb.AppendLine($"\tIf {indexOf} > 0");
            sb.AppendLine($"\t\t&{classCollectionVariableName}.Remove({indexOf})");
            sb.AppendLine("\tEndIf");
            sb.AppendLine("EndIf");
        }

        /// <summary>Sets the container's class to the classes of the collection, separated by spaces.</summary>
        public static void SetClassesToGridContainer(StringBuilder sb, string containerName, string classCollectionVariableName)
        {
            sb.AppendLine($"{containerName}.Class = \"\"");
            sb.AppendLine($"For &{classCollectionVariableName}Item in &{classCollectionVariableName}");
            sb.AppendLine($"\t{containerName}.Class += !\" \" + &{classCollectionVariableName}Item");
            sb.AppendLine("EndFor");
        }
    }
}
