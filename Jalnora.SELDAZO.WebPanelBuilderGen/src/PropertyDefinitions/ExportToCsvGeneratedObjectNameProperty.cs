/*
 * Defaults the name of the object generated for CSV export from the web panel's KB object name and
 * the grid's internal name. The shared export property singleton is supplied through an override
 * so the base class checks the right flag.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ExportToCsvGeneratedObjectNameProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvGeneratedObjectNameProperty
    {
        public static ExportToCsvGeneratedObjectNameProperty Instance { get; } = new ExportToCsvGeneratedObjectNameProperty();

        protected override Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty ExportToCsvProperty => PropertyDefinitions.ExportToCsvProperty.Instance;

        protected ExportToCsvGeneratedObjectNameProperty() : base()
        {
            DefaultResolver = new MyDefaultResolver();
        }

        private class MyDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                // When the owner is not a GridNode, value stays null but true is still returned,
                // so null becomes the default.
                GridNode node = ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties);
                if (node != null)
                {
                    // Delegates the naming rule to the base class's static GetDefaultValue,
                    // passing the KB object name and the grid's InternalName.
                    value = Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvGeneratedObjectNameProperty.GetDefaultValue(properties,node.FormDesignerPart.KBObject.Name, node.InternalName);
                }
                return true;
            }

            public string[] GetDependencies()
            {
                // No dependencies beyond EmptyStringArray are declared.
                return EmptyStringArray;
            }
        }
    }
}
