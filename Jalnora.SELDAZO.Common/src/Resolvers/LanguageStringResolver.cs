/*
 * Chooses among three labels given at construction by the knowledge base's TranslateToLanguageId
 * setting.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Resolvers
{

    public class LanguageStringResolver : IDefaultResolver
    {
        private readonly string _spanishLabel;
        private readonly string _englishLabel;
        private readonly string _portugueseLabel;
        public LanguageStringResolver(string spanish, string english, string portuguese)
        {
            _spanishLabel = spanish;
            _englishLabel = english;
            _portugueseLabel = portuguese;
    }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
			KBModel model = ResolverHelper.GetModel(properties);
			if (model != null)
			{
				// The null-conditional yields null when no language reference is set, which then
				// selects English.
				string LanguageId = model.KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId")?.ObjName;
			    // Only the names Spanish and Portuguese are matched exactly; any other language
			    // gets the English label.
			    if (LanguageId == "Spanish")
				{
				    value = _spanishLabel;
				}
			    else if (LanguageId == "Portuguese")
			    {
			        value = _portugueseLabel;
			    }
			    else
                {
                    value = _englishLabel;
				}
				
				return true;
			}
			
            // With no model the English label is used as well; true is returned on every path.
            value = _englishLabel;
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
