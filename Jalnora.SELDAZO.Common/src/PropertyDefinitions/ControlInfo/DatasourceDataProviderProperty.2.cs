/*
 * Declares an abstract data provider property that adds nothing to DataProviderPropertyBase.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataProviderProperty : DataProviderPropertyBase
    {
    }
}
