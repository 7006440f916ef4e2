/*
 * Controls whether a designer element's label or content sits beside or above the element that
 * precedes it. Visibility depends on where the node sits: it is hidden inside grids and action
 * containers, hidden when the preceding sibling has no relative position, and for variables also
 * hidden in advanced filters or when displayed as hidden. Defaults are chosen by node type. A
 * validation helper reports an error when a non-AngularJs web form explicitly sets the value to
 * Above.
 */
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ElementRelativePositionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty
    {
        public class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                // Visibility is recomputed when the parent or DisplayIn changes, since both feed
                // IsVisible.
                return new string[] { "OnParentChange", "DisplayIn" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                var node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
                return ElementRelativePositionProperty.IsVisible(node);
            }
        }

        public class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                var node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
                // Action groups, actions and text blocks default to Above; every other node
                // defaults to Side.
                if (node is ActionGroupNode || node is ActionNode || node is TextBlockNode)
                {
                    value = ElementRelativePositionEnum.Above;
                }
                else
                {
                    value = ElementRelativePositionEnum.Side;
                }

                return true;
            }

            public string[] GetDependencies()
            {
                return new string[] { };
            }
        }

        public static ElementRelativePositionProperty Instance { get; } = new ElementRelativePositionProperty();

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        /// <summary>
        /// Adds an error, with the node's designer position and a help link, only if the form is
        /// not AngularJs, the property is visible, the node supports relative position, and Above
        /// has been set explicitly rather than taken from the default.
        /// </summary>
        public static void WarningInWebFormDefaultsPreviousVersion(BaseDesignerNode node, OutputMessages output)
        {
            WebFormNode part = node.FormDesignerPart.RootElement as WebFormNode;
            if (part.WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AngularJs
                && IsVisible(node)
                && node is IElementRelativePosition
                && !Instance.IsDefault(node.Attributes) && Instance.GetValue(node.Attributes) == ElementRelativePositionEnum.Above)
            {
                output.Add(new OutputError(Messages.ElementRelativePositionUIHTmlWarning,
                        MessageLevel.Error,
                        new IPosition[]
                            {
                                    new FormDesignerPosition(node),
                                    new UrlPosition(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(LanviRaPatternsConstants.WikiLinks.ELEMENT_RELATIVE_POSITION_SAME_CELL_WARNING), Messages.MoreInformation)
                            }));
            }
        }



        public ElementRelativePositionProperty() : base()
        {
            VisibleResolver = new LocalVisibleResolver();
            DefaultResolver = new LocalDefaultResolver();
        }

        private static bool IsInsideGrid(BaseDesignerNode node)
        {
            return node.Parent != null && node.Parent is GridColumnsNode;
        }

        /// <summary>
        /// Linear scan by reference; returns -1 when the child is not among the parent's children.
        /// </summary>
        private static int IndexOfElement(BaseDesignerNode parentNode, BaseDesignerNode childElement)
        {
            for (int i = 0; i < parentNode.Children.Count; i++)
            {
                if (parentNode.Children[i] == childElement)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Checks only the immediately preceding sibling. Example: for children [A, B] and node B,
        /// the index is 1, so A is tested; the first child (index 0), a missing child (-1) or a
        /// missing parent give false.
        /// </summary>
        private static bool PreviosChildHasRelativePosition(BaseDesignerNode node)
        {
            BaseDesignerNode parent = node.Parent;
            if (parent != null)
            {
                int childIndex = IndexOfElement(parent, node);
                if (childIndex >= 1)
                {
                    return parent.Children[childIndex - 1] is IElementRelativePosition;
                }
            }
            return false;
        }

        public static bool IsInsideActionsNodeOrGroup(BaseDesignerNode node)
        {
            return node.Parent != null
                && (node.Parent is ActionsNode || node.Parent is ActionGroupNode);
        }

        /// <summary>
        /// Any of the three placement checks hides the property; variable nodes additionally need a
        /// parent that is not AdvancedFilters and an effective DisplayIn other than Hidden.
        /// </summary>
        public static bool IsVisible(BaseDesignerNode baseDesignerNode)
        {
            if (IsInsideGrid(baseDesignerNode) || !PreviosChildHasRelativePosition(baseDesignerNode) || IsInsideActionsNodeOrGroup(baseDesignerNode))
            {
                return false;
            }

            if (baseDesignerNode is VariableNode)
            {
                var varNode = (baseDesignerNode as VariableNode);
                bool hiddenFilter = varNode.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Hidden;
                return varNode.Parent != null && !(varNode.Parent is AdvancedFilters) && !hiddenFilter;
            }
            return true;
        }
    }
}
