/*
 * Fills in a per-instance default by tracing the property bag to its element and pattern instance,
 * then copying the initialization flag from that model's settings.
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
    /// <summary>
    /// The per-instance default follows the KB-wide GenerateInitializationProcedure setting, so
    /// instances that keep the default follow any change to that setting.
    /// </summary>
    public class GeneratePersistenceProcedureResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attrib = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
            PatternInstanceElement element = attrib.Element;
            PatternInstance patternInstance = element.Instance as PatternInstance;
            value = FendaVioSettings.Get(patternInstance.Model).GenerateInitializationProcedure;
            // Returning true on every call means the settings value is always offered as the
            // default; no case leaves it unset.
            return true;
        }

        public string[] GetDependencies()
        {
            // Returns no property names as inputs, because the value comes from model settings.
            return null;
        }

        #endregion
    }
}
