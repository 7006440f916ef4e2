// Stand-in for the host IDE SDK: variable names as text (a variable name is written with a leading '&').
namespace Artech.Genexus.Common.Helpers
{
    public static class VariableNameExtensions
    {
        public static bool IsVariableName(this string name) => name != null && name.StartsWith("&");

        /// <summary>The name written as a variable (with its leading '&amp;').</summary>
        public static string VariableName(this string name) => name == null || name.IsVariableName() ? name : "&" + name;
    }
}
