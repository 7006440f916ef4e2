/*
 * Defaults the generated object name format of an action element to the GenerateObjectNameFormat
 * of the action registered in Collection under the element's name. There is no fallback table, so
 * an unregistered name leaves value null.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.StandardAction;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;


namespace GarmeLin.GarroTix.Editor
{
    class GeneratedObjectNameFormatResolver : IDefaultResolver
    {
        #region IDefaultResolver Members
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            string actionName = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
            var model = Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties);

            value = null;

            ActionBase action = null;
            // Only registered actions can supply a format; every other name keeps the null set
            // just above.
            if (Collection.IsDefined(actionName, out action))
                value = action.GenerateObjectNameFormat;

            // False when no action is registered under the name or its format is null.
            return value != null;
        }

        public string[] GetDependencies()
        {
            return null;
        }
        #endregion
    }
}
