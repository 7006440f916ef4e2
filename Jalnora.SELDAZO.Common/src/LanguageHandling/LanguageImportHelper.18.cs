/*
 * Extends the base language-version check with one extra step. It reads the version of the
 * knowledge base's default language. On a knowledge base that is not a server one, a version of
 * 0.0 triggers a conversion of order caption properties. The base check always runs afterwards.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Messages;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.BaseExecution;
using Artech.Common.Diagnostics;
using Artech.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.VariableTransformation;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using System;
using LanviRa.Utils.Effects;
using LanviRa.Utils.Language;
using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    public class LanguageImportHelper : Versioning
    {
        /// <summary>
        /// Runs once before the type is first used and stores a new LanguageImportHelper in the
        /// inherited Instance member.
        /// </summary>
        static LanguageImportHelper()
        {
            Instance = new LanguageImportHelper();
        }

        public override void CheckActiveLanguagesVersions(KBModel model)
        {
            KnowledgeBase kb = model.KB;
            LanguageReference activeLanguages = (LanguageReference)Genexus.Common.Properties.KB.GetKbLanguage(kb.Properties);
            string defaultLanguageName = activeLanguages.ObjName;

            // Only the default language's version is read; its name comes from the language
            // reference stored in the KB properties.
            Version currentVersion = GetLanguageVersion(model, defaultLanguageName);

            if (!LanviRa.Utils.Context.GetIsServerKnowledgeBase(model))
            {
                // Only an exact 0.0 version triggers the conversion; any other version skips it.
                if (currentVersion == new Version(0, 0))
                {
                    LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
                }
            }
            // Runs last on every path, after any conversion has finished.
            base.CheckActiveLanguagesVersions(model);
        }
    }
}
