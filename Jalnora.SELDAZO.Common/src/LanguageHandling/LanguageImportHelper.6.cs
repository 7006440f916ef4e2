/*
 * Runs a caption conversion for the model when its language version reads as 0.0 and the knowledge
 * base is not a server one, then always continues with the base version check.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.Language;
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
            Version languageVersion = base.GetLanguageVersion(model, KB.GetKbLanguage(model.KB.Properties).ObjName);
            // Both conditions must hold: a server knowledge base, or any stored version other than
            // exactly 0.0, skips the conversion.
            if (!Context.GetIsServerKnowledgeBase(model) && languageVersion == new Version(0, 0))
            {
                LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
            }
            base.CheckActiveLanguagesVersions(model);
        }
    }
}
