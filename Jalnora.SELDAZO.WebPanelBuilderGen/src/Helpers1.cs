/*
 * Chooses the theme class for a field's description label from the form generator and the nodes
 * that enclose the field, and writes the markup that wraps a card component. In the responsive
 * HTML generator, only the descriptions layout of the nearest attributes or filters node matters.
 * Otherwise the class depends on whether the label sits in filters, in an attributes group under a
 * grid or multiple selection, or elsewhere. The card helpers must be called as a pair, start then
 * end, with the card content appended between them, so that every opened element is closed.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class Helpers1
    {
        /// <summary>
        /// The resulting class also depends on the layout. For example, a non-responsive label
        /// inside filters whose description layout is "Top" gets "TextBlock_FilterDesc_Block", and
        /// with any other layout it gets "TextBlock_FilterDesc".
        /// </summary>
        static public ClassType GetResponsiveLabelClass(BaseDesignerNode node)
        {
            IDescriptionsLayout parentLayoutNode = null;

            if ((node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLResp)
            {
                // The attributes node is looked up first, so it decides the class when the field
                // is nested under both kinds of layout node.
                parentLayoutNode = node.GetParent<AttributesNode>();

                if (parentLayoutNode == null)
                {
                    parentLayoutNode = node.GetParent<FiltersNode>();
                }

                if (parentLayoutNode != null)
                {
                    if (parentLayoutNode.DescriptionsLayout == "Top")
                    {
                        return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelTop");
                    }
                    else if (parentLayoutNode.DescriptionsLayout == "Left")
                    {
                        return new ClassType(node.FormDesignerPart.Model, "K2BT_LabelLeft");
                    }
                }

                // This is the fallback when no layout parent is found, or when its layout is
                // neither "Top" nor "Left".
                return new ClassType(node.FormDesignerPart.Model, "Label");
            }

            // Only non-responsive generators reach this point, and each branch below adds the
            // "_Block" suffix only for a "Top" description layout.
            if (node.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(node.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block" : ""));
            }

            AttributesNode attributesNode = node.GetParent<AttributesNode>();

            // Only an attributes group whose direct parent is a grid or a multiple selection gets
            // the box title class. Attributes groups elsewhere fall through to the transaction
            // attribute class.
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
            {
                return new ClassType(node.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block" : ""));
            }

            return new ClassType(node.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FieldGenerationHelper.DescriptionLayout(node) == "Top" ? "_Block" : ""));
        }

        #region CardComponentGeneratorHelper
        public static class CardComponentGeneratorHelper
        {
            /// <summary>
            /// Opens, in this order, a user control, a responsive table in its "Content" slot, a
            /// row and a cell. The dictionary entries are passed as the control's properties;
            /// "Open" is the negation of StartCollapsed, so a card that starts collapsed is emitted
            /// with Open set to false.
            /// </summary>
            public static void AppendAbstractWebFormStart(System.Text.StringBuilder sb, ICardComponent cardComponent)
            {
                var dict = new System.Collections.Generic.Dictionary<string, object>();

                dict.Add("Title", cardComponent.Title);
                dict.Add("Collapsible", cardComponent.Collapsible);
                dict.Add("Open", !cardComponent.StartCollapsed);
                dict.Add("ShowBorders", cardComponent.ShowBorders);

                // The same container node name is given to both the user control and its slot
                // table.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginUserControl((cardComponent as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode).Model, cardComponent.ControlResponsiveTable_ContainerNode(), "K2BT_Component", dict));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(cardComponent.ControlResponsiveTable_ContainerNode(), "Content"));
                sb.Append(Artech.Genexus.Common.Helpers.WebLayout.BeginTableRow());
                sb.Append(Artech.Genexus.Common.Helpers.WebLayout.BeginTableCell());
            }

            /// <summary>
            /// Closes the cell, row, table and user control in the reverse of the order the start
            /// method opened them.
            /// </summary>
            public static void AppendAbstractWebFormEnd(System.Text.StringBuilder sb)
            {
                sb.Append(Artech.Genexus.Common.Helpers.WebLayout.EndTableCell());
                sb.Append(Artech.Genexus.Common.Helpers.WebLayout.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndUserControl());
            }

            /// <summary>
            /// Emits a line of event code rather than markup, setting the control's Icon to the
            /// image link. Nothing is written when the card has no icon image.
            /// </summary>
            public static void AppendInitializationCode(System.Text.StringBuilder sb, ICardComponent cardComponent, FormDesignerPart formDesignerPart)
            {
                if (cardComponent.IconImage != null)
                {
                    sb.AppendLine($"{cardComponent.ControlResponsiveTable_ContainerNode()}.Icon = {cardComponent.IconImage.GetFullQualifiedName(formDesignerPart.Model)}.Link()");
                }
            }
        }
        #endregion
    }
}
