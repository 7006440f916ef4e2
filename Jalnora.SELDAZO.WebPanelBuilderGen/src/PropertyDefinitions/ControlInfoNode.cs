/*
 * Provides singleton subclasses of the shared new-item component property definitions, each
 * reachable only through its Instance field. A resolver for sort description visibility reads the
 * Suggest setting from the ControlInfoNode that owns the property bag.
 */
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using static Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class NewItemComponentProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentProperty
    {
        public static NewItemComponentProperty Instance
        {
            get { return NewItemComponentProperty.instance; }
        }
        private static readonly NewItemComponentProperty instance = new NewItemComponentProperty();

        /// <summary>
        /// The private constructor leaves Instance as the only way to obtain this definition.
        /// </summary>
        private NewItemComponentProperty() { }
    }

    public class NewItemComponentParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentParametersProperty
    {
        public static NewItemComponentParametersProperty Instance
        {
            get { return NewItemComponentParametersProperty.instance; }
        }
        private static readonly NewItemComponentParametersProperty instance = new NewItemComponentParametersProperty();

        /// <summary>
        /// The private constructor limits this type to its single shared instance.
        /// </summary>
        private NewItemComponentParametersProperty() { }
    }

    public class SortDescriptionsVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsVisibleResolver
    {

        protected override Suggest_Enum GetSuggestValue(IPropertyBag properties)
        {
            // The owner node is looked up from the bag as a ControlInfoNode, and its Suggest value
            // drives the base resolver's visibility decision.
            return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).Suggest;
        }
    }
}
