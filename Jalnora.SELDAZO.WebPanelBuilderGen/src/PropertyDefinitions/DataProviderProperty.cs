/*
 * Exposes this generator's data provider property as one shared instance, inheriting all behaviour
 * from DataProviderPropertyBase; the protected constructor still allows subclasses.
 */
using LanviRa.Utils;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class DataProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.DataProviderPropertyBase
    {
        public static readonly DataProviderProperty Instance = new DataProviderProperty();

        protected DataProviderProperty()
        {
        }
    }
}
