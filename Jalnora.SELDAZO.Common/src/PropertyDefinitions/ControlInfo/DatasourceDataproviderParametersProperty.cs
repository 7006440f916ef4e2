/*
 * Declares the Parameters property passed to a datasource data provider. Its resolver can hide it
 * for the suggest control even when a data provider is the source.
 */
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
    {
        public static readonly string PropertyName = "Parameters";

        protected DatasourceDataproviderParametersProperty() : base(PropertyName, PropertyName)
        {
            Category = "item\\Datasource";
            VisibleResolver = new DatasourceDataproviderParametersResolver();
        }
    }
}
