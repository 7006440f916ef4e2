/*
 * Supplies a default value taken from the GenerateAutoLinksInTransaction setting in the model's
 * SELDAZO general settings, given as the text True or False.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common
{
    public class AutoLinkPropertyDefaultResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // The setting is read again on every request, from the model that is resolved out of
            // the property bag.
            if (Entities.SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties)).GetPropertyValue<bool>("GenerateAutoLinksInTransaction"))
            {
                // The value is a string, and LinkToVisibleResolver compares its AutoLink value
                // with the string True.
                value = "True";
            }
            else
            {
                value = "False";
            }
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
