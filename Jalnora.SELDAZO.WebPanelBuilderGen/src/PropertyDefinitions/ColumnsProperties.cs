/*
 * Supplies the responsive-context check for column properties and the two column property
 * definitions that depend on it. ColumnsPropertiesProxy decides from the owning ColumnsNode
 * whether its web form uses the AngularJs generator, and the content distribution and responsive
 * sizes properties receive that proxy in their constructors.
 */
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ColumnsPropertiesProxy : IColumnsPropertiesProxy
    {
        public ColumnsPropertiesProxy()
        {
        }

        public static readonly ColumnsPropertiesProxy Instance = new ColumnsPropertiesProxy();

        /// <summary>
        /// Expects the bag's owner to be a ColumnsNode under a WebFormNode root; it returns true
        /// only for the AngularJs generator.
        /// </summary>
        public bool IsInResponsiveContext(IPropertyBag properties)
        {
            var node = ObjectDesignerResolverHelper.GetOwnerNode<ColumnsNode>(properties);
            var webPanel = node.FormDesignerPart.RootElement as WebFormNode;
            return webPanel.WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AngularJs;
        }

        /// <summary>
        /// Hands the base class this generator's singleton so it works with the same proxy.
        /// </summary>
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty GetColumnsContentDistributionProperty() => ColumnsContentDistributionProperty.Instance;

    }

    public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
    {
        private ColumnsContentDistributionProperty() : base(ColumnsPropertiesProxy.Instance) { }

        public readonly static ColumnsContentDistributionProperty Instance = new ColumnsContentDistributionProperty();
    }

    public class ColumnsResponsiveSizesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsResponsiveSizesProperty
    {
        private ColumnsResponsiveSizesProperty() : base(ColumnsPropertiesProxy.Instance)
        {
            // The editor is named by full type name for the property grid to load.
            EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.ResponsiveSizesUITypeEditor";
        }

        public readonly static ColumnsResponsiveSizesProperty Instance = new ColumnsResponsiveSizesProperty();
    }
}
