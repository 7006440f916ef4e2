/*
 * Record-count helper: property names come back without arguments, while the responsive state,
 * layout object, default record count text and display-page-count flag are read from a supplied
 * property bag.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public interface IRecordCountPropertiesProxy
    {
        bool IsGeneratingResponsive(IPropertyBag properties);
        LayoutObject GetLayoutObject(IPropertyBag properties);
        string GetLayoutObjectPropertyName();
        string GetRecordCountDefaultValue(IPropertyBag properties);
        string GetDisplayPageCountPropertyName();
        bool GetDisplayPageCount(IPropertyBag properties);
    }
}
