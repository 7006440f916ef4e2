/*
 * Supplies the default load procedure name by taking the LoadProcedureName template from the
 * model's FendaVio settings and replacing <InstanceName> with the instance name; with the default
 * template and an instance named MainMenu, it yields MainMenuStaticMenuLoad.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
namespace SELDAZO.Patterns.FendaVio.Resolvers
{
    public class MenuProcNameResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // The casts assume a PropertyManager owned by instance element attributes; any other
            // bag ends in a NullReferenceException.
            PatternInstanceElementAttributes attrib = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
            PatternInstanceElement element = attrib.Element;
            PatternInstance patternInstance = element.Instance as PatternInstance;
           
            value = FendaVioSettings.Get(patternInstance.Model).Objects.LoadProcedureName.Replace("<InstanceName>",patternInstance.Name);
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion
    }
}
