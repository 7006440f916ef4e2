/*
 * Holds one suffix constant whose value begins with an underscore.
 */
namespace LanviRa.Utils
{
    public static class VariableNames
    {
        public const string InLineVariableSufix = "_InGridVariable";
    }
}
