/*
 * Returns one of three values according to the name of the knowledge base's
 * "TranslateToLanguageId" language: Spanish, English or Portuguese. Any other language name falls
 * back to the English value.
 */
using Genexus = Artech.Genexus.Common;

namespace GarmeLin.ValriRex.Editor
{
	public static class DefaultInteractionHelper
	{
		public static object GetLanguageResolver(Artech.Architecture.Common.Objects.KBModel model, object englishValue, object spanishValue, object portugueseValue)
		{
			string language = model.KB.Properties.GetPropertyValue<Artech.Genexus.Common.CustomTypes.LanguageReference>("TranslateToLanguageId").ObjName;
			if (language == "Spanish")
				return spanishValue;
			else if (language == "English")
				return englishValue;
			else if (language == "Portuguese")
				return portugueseValue;
			else
				return englishValue;
		}
	}
}
