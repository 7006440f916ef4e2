/*
 * Flag file names ending in .flag, held as constants so that callers check the same names.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public static class VisibilityFlagFileNames
    {
        public const string EnableNoModule = "EnableNoModule.flag";
        public const string EnableAdvancedCommands = "K2BT_EnableAdvancedCommands.flag";
    }
}
