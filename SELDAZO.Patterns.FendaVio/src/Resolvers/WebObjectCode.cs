/*
 * Defaults a web object's code to the qualified name of the WebPanel in its gxobject property, and
 * gives no default when none is set.
 */
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
namespace SELDAZO.Patterns.FendaVio.Resolvers
{
    public class WebObjectCode : IDefaultResolver
    {
        #region IDefaultResolver Members
        public string[] GetDependencies()
        {
            return BasicResolverFunction.GetDefaultDependency();
        }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            WebPanel gxobject = properties.GetPropertyValue<WebPanel>("gxobject");
            // A null result means no web panel is selected, so false is returned and value stays
            // null.
            if (gxobject != null)
            {
                value = gxobject.QualifiedName.ToString();
                return true;
            }
            return false;
        }
        #endregion




    }
}
