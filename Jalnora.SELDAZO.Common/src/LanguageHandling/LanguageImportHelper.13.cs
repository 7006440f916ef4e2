/*
 * A singleton language-version helper. Before the base active-language checks run, it converts
 * order caption properties when the knowledge base is not a server one and its language reports
 * version 0.0.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using LanviRa.Utils.Language;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    public class LanguageImportHelper : Versioning
    {
        #region Singleton
        private LanguageImportHelper()
        {
        }

        static LanguageImportHelper()
        {
            // With the constructor private, this static constructor is the only place an instance
            // is created.
            Instance = new LanguageImportHelper();
        }
        #endregion

        #region Overrides

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CheckActiveLanguagesVersions(KBModel model)
        {
            Version languageVersion;
            languageVersion = GetLanguageVersion(model, Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties).ObjName);
            // For example, a local knowledge base whose language version is 0.0 has its order
            // captions converted first, and then the base check runs.
            if (!Context.GetIsServerKnowledgeBase(model) && languageVersion == new Version(0, 0))
            {
                LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
            }
            base.CheckActiveLanguagesVersions(model);
        }
        #endregion
    }
}
