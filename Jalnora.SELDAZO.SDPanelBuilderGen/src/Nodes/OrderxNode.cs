/*
 * Holds the orders a panel offers, as compound and simple order children, and flattens them into a
 * list of OrderOption values. OrderOption is a plain holder of a display description and the
 * attribute and ascending-flag pairs behind it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ChildDefinition(typeof(OrderNode), true, true)] 
    [ChildDefinition(typeof(SimpleOrderNode),true,true)]

	[NodeDefinition("OrdersName", false, "Orders", InternalNameVisible=false)]
	public class OrdersNode : BaseDesignerNode
	{
        public OrdersNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
		{

        }

        /// <summary>
        /// Children that do not implement IOrderOptionProvider are skipped. Options keep child
        /// order, and a node with no such children returns an empty list.
        /// </summary>
        internal List<OrderOption> GecyviLorptions()
        {
            List<OrderOption> options = new List<OrderOption>();
            foreach (var item in this.Children.OfType<IOrderOptionProvider>())
            {
                options.AddRange(item.GecyviLorptions());
            }
            return options;
        }

        public override int GetHelpPageId() 
        {
            return 20002;
        }



	}

    //Utilidades
    class OrderOption
    {
        /// <summary>
        /// Stores the sequence as given without copying it, so a lazy sequence is evaluated again
        /// each time Attributes is enumerated.
        /// </summary>
        public OrderOption(String descriptionExpression, IEnumerable<(Artech.Genexus.Common.Objects.Attribute, bool)> attributes)
        {
            Description = descriptionExpression;
            Attributes = attributes;
        }

        public string Description { get; set; }
        public IEnumerable<(Artech.Genexus.Common.Objects.Attribute, bool)> Attributes;
    }
}
