/*
 * Base for the datasource data provider property. It sits in the Datasource category and shows
 * only while the control's data source is a data provider.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataProviderProperty : DataProviderPropertyBase
    {
        protected DatasourceDataProviderProperty() : base()
        {
            Category = "item\\Datasource";
            VisibleResolver = new PropertyVisibleIfDataProviderDatasourceUsedResolver();
        }
    }
}
