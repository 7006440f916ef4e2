/*
 * Runs the active-language version check for a model. Before that check, a local knowledge base
 * whose KB-language version is exactly 0.0 gets its order caption properties converted.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.Language;
using tools = LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    public class LanguageImportHelper : LanviRa.Utils.Language.Versioning
    {
        static LanguageImportHelper()
        {
            Instance = new LanguageImportHelper();
        }

        public override void CheckActiveLanguagesVersions(KBModel model)
        {
            Version lastUpdatedVersion = GetLanguageVersion(model, Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties).ObjName);
            // Version(0, 0) differs from Version(0, 0, 0), so only an exact two-part 0.0 triggers
            // the conversion, and server knowledge bases skip it.
            if (!tools.Context.GetIsServerKnowledgeBase(model) && lastUpdatedVersion == new Version(0, 0))
                LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
            base.CheckActiveLanguagesVersions(model);
        }
    }
}
