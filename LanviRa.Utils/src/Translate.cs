/*
 * Translates a message through the translation cache into the knowledge base's configured language
 * for this model, and returns the message unchanged when the cache has no translation.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Translations;

namespace LanviRa.Utils
{
    public class Translate
    {
        readonly KBModel model;
        Artech.Architecture.Common.Objects.KnowledgeBase KnowledgeBase => model.KB;
        public Translate(KBModel model)
        {
            this.model = model;
        }
        public LanguageReference KBLanguageReference => PropertiesDefinition.KBLanguageProperty.Instance.GetValue(KnowledgeBase.Properties);
        /// <summary>
        /// Language id 1 is used when the knowledge base language property is unset.
        /// </summary>
        public int KBLanguageId => KBLanguageReference?.ObjKey.Id ?? 1;
        public string GetTranslation(string message)
        {
            // A null result from the cache yields the original message.
            return TranslationCache.GetTranslationFor(KnowledgeBase, model.Id, KBLanguageId, message) ?? message;
        }
    }
}
