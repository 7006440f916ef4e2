/*
 * Resolves control-info facts from an IPropertyBag: the control type, the based-on typed object,
 * collection and filter context, the suggest value and the data source. Each method takes the bag
 * to read from, so one proxy can serve any property bag.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public interface IControlInfoResolverProxy
    {
        LanviRaControlType_Enum GetControlType(IPropertyBag properties);
        ITypedObject GetBasedOn(IPropertyBag properties);
        bool IsInCollectionContext(IPropertyBag properties);
        bool IsInFilterContext(IPropertyBag properties);
        Suggest_Enum GetSuggestValue(IPropertyBag properties);
        ControlDataSourceFrom_Enum GetDataSourceFrom(IPropertyBag properties);
    }
}
