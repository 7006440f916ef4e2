/*
 * Gives the grid settings label a default only under the SELDAZOModern design system family,
 * translated by the knowledge base's target language.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    public class GridSettingsLabelresolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
			if(DesignSystemFamilyProperty.Instance.GetValue(properties) is DesignSystemFamily type)
			{
				if (type == DesignSystemFamily.SELDAZOModern){
                    // English is kept when there is no model, or when the language reference is
                    // missing or names a language other than Spanish or Portuguese.
                    value = "Grid Settings";
                    KBModel model = ResolverHelper.GetModel(properties);
            if (model != null)
            {
                string LanguageId = model.KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId")?.ObjName;
			    if (LanguageId == "Spanish")
				{
				    value = "Config. tabla";
				}
			    else if (LanguageId == "Portuguese") 
                {
                    value = "Config. tabela";
				}
			}
					
				return true;
	}
			}


			// Every other family, and a family value that isn't a DesignSystemFamily, get null,
			// still with true.
			value = null;
			return true;
		}

		public string[] GetDependencies()
		{
			return new[]{DesignSystemFamilyProperty.Instance.Name};
		}
	}
}
