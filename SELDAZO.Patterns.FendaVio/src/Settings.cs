/*
 * Defines the string keys of the pattern's settings: a Config element with an Objects child, their
 * attribute names, and the IFendaVioSettingsElement contract for settings wrappers. These keys are
 * PascalCase, unlike the camelCase instance attribute keys.
 */
using SELDAZO.Patterns.FendaVio;
using Artech.Packages.Patterns.Objects;


namespace SELDAZO.Patterns.FendaVio
{
    public static class SettingsElements
    {
        public const string Config = "Config";

        public const string Objects = "Objects";

    }

    public static class SettingsChildren
    {
        public static class Config
        {
            public const string Objects = "Objects";

        }

    }

    public static class SettingsAttributes
    {
        public static class Config
        {
            /// <summary>
            /// Named like the Menu instance attributes generateStaticLoadMenuProcedure and
            /// generateInitializationProcedure, but with PascalCase keys.
            /// </summary>
            public const string GenerateStaticLoadMenuProcedure = "GenerateStaticLoadMenuProcedure";

            public const string GenerateInitializationProcedure = "GenerateInitializationProcedure";

        }

        public static class Objects
        {
            public const string LoadProcedureName = "LoadProcedureName";

            public const string InitializationProcedureName = "InitializationProcedureName";

        }

    }

    /// <summary>
    /// Settings wrappers expose the owning settings, their parent and a Clone, in the same shape as
    /// IFendaVioInstanceElement.
    /// </summary>
    public interface IFendaVioSettingsElement
    {
        FendaVioSettings Settings { get;}

        IFendaVioSettingsElement Parent { get;}

        IFendaVioSettingsElement Clone();

    }

}
