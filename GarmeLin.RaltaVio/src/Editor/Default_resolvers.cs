/*
 * Supplies default values for RaltaVio pattern properties in the editor. Each resolver reaches the
 * KBModel by casting the property bag to PropertyManager, its owner to
 * PatternInstanceElementAttributes and the element's instance to a pattern type. It then picks a
 * value from model settings: the design system family chooses a search button class or a prompt
 * layout web panel, and the responsive flag chooses the web form mode. DefaultInteractionHelper
 * holds shared lookups for language-dependent values and layout objects.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;


namespace GarmeLin.RaltaVio.Editor
{
    #region Search button class
    class ButtonSearchDefaultClass : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Precondition: the bag belongs to a pattern settings element; with any other owner a
            // cast yields null and this chain throws.
            KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
            // Only the SELDAZOFlat and Classic families have a class name mapped here.
            value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<string>(model, new Dictionary<DesignSystemFamily, string>()
            {
                { DesignSystemFamily.SELDAZOFlat, "LanviRaButton_GridSearch" },
                { DesignSystemFamily.Classic, "Button_Standard" }
            });
            // Returns true unconditionally, whereas the layout resolver returns false when it
            // finds no value.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
    #endregion Search button class

    public static class DefaultInteractionHelper
    {
        #region Language

        /// <summary>
        /// Chooses a value by the name of the KB's TranslateToLanguageId language. Names are
        /// compared exactly, and any unlisted language falls back to English. For example, a KB
        /// translating to Portuguese gets portugueseValue, and one translating to French gets
        /// englishValue.
        /// </summary>
        public static object GetLanguageResolver(KBModel model, object englishValue, object spanishValue, object portugueseValue)
        {
            string language = model.KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId").ObjName;

            if (language == "Spanish")
            {
                return spanishValue;
            }
            if (language == "English")
            {
                return englishValue;
            }
            if (language == "Portuguese")
            {
                return portugueseValue;
            }
            return englishValue;
        }

        #endregion Language

        public static object GetResponsiveLayout(KBModel model, string objectName)
        {
            // Looks up a web panel by qualified name; a missing panel yields null so callers can
            // report that there is no default.
            KBObject layoutObject = KBObject.Get(model, ObjClass.WebPanel, new QualifiedName(objectName));
            if (layoutObject == null)
                return null;
            // Returns a reference built from the object's key rather than the object itself.
            return new KBObjectReference(layoutObject.Key);
        }
    }
    class WebFormDefaultsResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Unlike the other resolvers, this one casts the instance to PatternInstance rather
            // than PatternSettings.
            KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance).Model;
            bool isWD = WebFormDefaultsProperty.IsResponsive(model);
            value = isWD ? "Responsive Web Design" : "Previous versions compatible";
            // Always true, because both branches assign a non-null string.
            return value != null;
        }
        public string[] GetDependencies()
        {
            return null;
        }
    }

    class ResponsiveLayoutObjectResolver : IDefaultResolver
    {
        private DesignSystemFamily GetDesignSystemFamily(KBModel model)
        {
            // The family is read from the model's SELDAZO general settings.
            Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings bag = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(model);
            return DesignSystemFamilyProperty.Instance.GetValue(bag);
        }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
            value = null;

            // Each SELDAZO family maps to its own prompt layout web panel. Any other family, such
            // as Classic, leaves value null.
            switch (this.GetDesignSystemFamily(model))
            {
                case DesignSystemFamily.SELDAZOFlat:
                    value = DefaultInteractionHelper.GetResponsiveLayout(model, "PromptLayoutFlat");
                    break;
                case DesignSystemFamily.SELDAZOOrion:
                    value = DefaultInteractionHelper.GetResponsiveLayout(model, "PromptLayoutOrion");
                    break;
                case DesignSystemFamily.SELDAZOAries:
                    value = DefaultInteractionHelper.GetResponsiveLayout(model, "LanviRa.DesignSystems.Aries.PromptLayout");
                    break;
            }

            // False when the family has no mapped layout or the named web panel does not exist in
            // the KB.
            return value != null;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }

}
