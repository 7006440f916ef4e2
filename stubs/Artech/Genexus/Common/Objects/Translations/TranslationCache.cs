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
    }
}
