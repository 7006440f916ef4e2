/*
 * Extends the standard active-language version check by first converting order caption properties.
 * The conversion runs only when the knowledge base is not a server knowledge base and its language
 * version reads 0.0.
 */
using LanviRa.Utils;
using LanviRa.Utils.Language;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Objects;
using System;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    public class LanguageImportHelper : Versioning
    {
        static LanguageImportHelper()
        {
            Instance = new LanguageImportHelper();
        }

        public override void CheckActiveLanguagesVersions(KBModel model)
        {
            Version knowledgeBaseLanguageVersion;

            LanguageReference kbLanguage = KB.GetKbLanguage(model.KB.Properties);
            // The version is looked up by the object name of the knowledge base's language.
            knowledgeBaseLanguageVersion = GetLanguageVersion(model, kbLanguage.ObjName);

            // KBLanguage correction
            if (!Context.GetIsServerKnowledgeBase(model) && knowledgeBaseLanguageVersion == new Version(0, 0))
            {
                // The conversion runs before the base version check.
                LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
            }

            base.CheckActiveLanguagesVersions(model);
        }
    }
}
