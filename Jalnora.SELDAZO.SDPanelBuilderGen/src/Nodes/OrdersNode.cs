/*
 * Gathers the sort options from every direct child that implements IOrderOptionProvider into one
 * list, in child order.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("OrdersName", false, "Orders", InternalNameVisible = false)]
	public class OrdersNode : BaseDesignerNode
    {

        #region Public Methods
        internal List<OrderOption> GecyviLorptions()
        {
            var orders = new List<OrderOption>();

            // Children that do not implement the interface are skipped, and grandchildren are not
            // visited.
            foreach (var child in Children.OfType<IOrderOptionProvider>())
            {
                // A provider may yield any number of options, and all of them are appended.
                orders.AddRange(child.GecyviLorptions());
            }

            return orders;
        }

        public override int GetHelpPageId()
        {
            return 20002;
        }
        #endregion Public Methods
    }
}
