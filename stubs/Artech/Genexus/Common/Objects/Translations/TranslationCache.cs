// Stand-in for the host IDE SDK: translations of messages, read from the language objects.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Objects.Translations
{
    public static class TranslationCache
    {
        /// <summary>The translation of the message in the language (by its object id), or null.</summary>
        public static string GetTranslationFor(KnowledgeBase kb, int modelId, int languageId, string message)
        {
            KBModel model = kb.GetModel(modelId) ?? kb.DesignModel;
            var language = Artech.Genexus.Common.Objects.Language.Get(model, languageId);
            return language?.LNGStructure.Translations.FirstOrDefault(t => t.Message == message)?.TranslatedMsg;
        }

        /// <summary>The translation of the message in the language the knowledge base translates to (its design model's), or null.</summary>
        public static string GetTranslationFor(KnowledgeBase kb, string message)
        {
            var languageReference = kb.Properties.GetPropertyValue("TranslateToLanguageId") as Artech.Genexus.Common.CustomTypes.LanguageReference;
            var language = languageReference == null ? null : Artech.Genexus.Common.Objects.Language.Get(kb.DesignModel, languageReference.EntityKey);
            return language?.LNGStructure.Translations.FirstOrDefault(t => t.Message == message)?.TranslatedMsg;
        }
    }
}
