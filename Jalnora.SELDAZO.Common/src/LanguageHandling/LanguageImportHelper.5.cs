/*
 * Converts order caption properties when the language version check finds, in a knowledge base
 * that is not a server one, that the active language reports a version equal to `new Version()`
 * (0.0), then runs the inherited check. A static constructor sets `Instance` to this subclass.
 */
namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    using System;
    using Artech.Packages.Patterns.Objects;
    using Artech.Architecture.Language.Intelligence;
    using Artech.Common.Helpers.IO;
    using Artech.Common.Helpers;
    using Artech.Architecture.Language.Import;
    using Artech.Architecture.Common.Packages;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Properties;
    using Artech.Architecture.Common.Properties;
    using LanviRa.Utils.Language;
    using LanviRa.Utils;

    public class LanguageImportHelper : Versioning
    {
        static LanguageImportHelper()
        {
            Instance = new LanguageImportHelper();
        }

        public override void CheckActiveLanguagesVersions(KBModel model)
        {
            Version activeVersion = GetLanguageVersion(model, KB.GetKbLanguage(model.KB.Properties).ObjName);
            
            if (!Context.GetIsServerKnowledgeBase(model))
            {
                // `new Version()` is 0.0, and `==` compares values, so only a stored version of
                // exactly 0.0 triggers the conversion.
                if (activeVersion == new Version())
                {
                    LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
                }
            }

            // Runs after any conversion, so the inherited check sees the converted properties.
            base.CheckActiveLanguagesVersions(model);
        }
    }
}
