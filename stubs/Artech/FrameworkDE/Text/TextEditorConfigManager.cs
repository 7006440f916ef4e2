// Stand-in for the host IDE SDK: gives the IDE's general text editor configuration (one, held in memory).
using Artech.Architecture.UI.Framework.Language;

namespace Artech.FrameworkDE.Text
{
    public static class TextEditorConfigManager
    {
        public static LanguageConfig GeneralConfiguration { get; } = new LanguageConfig();

        public static ILanguageConfig LoadGeneralConfiguration()
        {
            return GeneralConfiguration;
        }
    }
}
