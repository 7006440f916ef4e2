// Its callers are GridNode, FreeStyleGridNode, LayoutGridNode, GridActionsService, InstanceNodeCreationService, the order commands (014's OrdersNode is the sibling).
using System.Collections.Generic;
using System.Linq;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ChildDefinition(typeof(OrderNode), true, true)]
    [ChildDefinition(typeof(SimpleOrderNode), true, true)]
    [NodeDefinition("Orders", false, "Orders", InternalNameVisible = false)]
    public class OrdersNode : BaseDesignerNode, IGridOrders
    {
        public OrdersNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
        {
        }

        /// <summary>
        /// Collects the options of every child that provides them, in child order; children that
        /// provide none are skipped.
        /// </summary>
        internal List<OrderOption> GecyviLorptions()
        {
            List<OrderOption> options = new List<OrderOption>();
            foreach (IOrderOptionProvider child in Children.OfType<IOrderOptionProvider>())
            {
                options.AddRange(child.GecyviLorptions());
            }
            return options;
        }

        /// <summary>
        /// With zero or one option there is nothing to choose, so no order variables and no
        /// selector are generated.
        /// </summary>
        internal bool NeedsUserChoice()
        {
            return GecyviLorptions().Count > 1;
        }

        // The index of the option on the column's attribute (an attribute column, or a variable
        // based on an attribute) in the given direction; -1 when there is none.
        private int GetOrderAssociatedWithColumn(IStandardGridDataColumn column, bool ascending)
        {
            EntityKey attKey = null;
            if (column is AttributeNode)
            {
                attKey = (column as AttributeNode).Attribute?.EntityKey;
            }
            else if (column is VariableNode && (column as VariableNode).IsBasedOnAttribute())
            {
                attKey = (column as VariableNode).BasedOn.ObjKey;
            }

            if (attKey != null)
            {
                return GecyviLorptions().FindIndex(o => o.Attribute != null && o.Attribute.Key == attKey && o.Ascending == ascending);
            }
            return -1;
        }

        int IGridOrders.GetAscendingOrderAssociatedWithColumn(IStandardGridDataColumn column)
        {
            return GetOrderAssociatedWithColumn(column, true);
        }

        int IGridOrders.GetDescendingOrderAssociatedWithColumn(IStandardGridDataColumn column)
        {
            return GetOrderAssociatedWithColumn(column, false);
        }

        public override int GetHelpPageId()
        {
            return 20002;
        }
    }
}
