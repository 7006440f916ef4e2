/*
 * Turns an Orders parse tree into Order objects through nested visitors. OrdersVisitor makes one
 * Order for each singleOrder node. SingleOrderVisitor fills that Order with attribute items and an
 * optional when condition. Inner visitors build one Item per attribute and rebuild the when
 * expression as a string. The nested visitors are shared through static fields and have no fields
 * of their own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Antlr4.Runtime.Misc;
using LanviRa.GeneXus.Grammar.AntLR;

namespace LanviRa.GeneXus.Grammar
{
    public class OrdersVisitor : OrdersBaseVisitor<List<Order>>
    {
        private static SingleOrderVisitor singleOrderVisitor = new SingleOrderVisitor();
        public override List<Order> VisitOrders([NotNullAttribute] Orders.OrdersContext context)
        {
            List<Order> result = new List<Order>();
            // Orders are added in source order, one for each singleOrder node.
            foreach(var orderContext in context.singleOrder())
            {
                result.Add(singleOrderVisitor.Visit(orderContext));
            }
            return result;
        }
    }

    internal class SingleOrderVisitor : OrdersBaseVisitor<Order>
    {
        private static OrderAttributeVisitor orderAttributeVisitor = new OrderAttributeVisitor();
        private static WhenExpressionVisitor whenExpressionVisitor = new WhenExpressionVisitor();

        public override Order VisitSingleOrder([NotNullAttribute] Orders.SingleOrderContext context)
        {
            Order result = new Order();
            // Attribute items keep their source order, and each one is an ascending or descending
            // alternative.
            foreach (var order in context.orderattribute())
            {
                result.Add(orderAttributeVisitor.Visit(order));
            }
            // The when clause is optional, and without it WhenCondition stays null.
            if (context.when != null)
                result.WhenCondition = whenExpressionVisitor.Visit(context.when);
            return result;
        }

        private class OrderAttributeVisitor : OrdersBaseVisitor<Order.Item>
        {
            public override Order.Item VisitAscendingOrder([NotNullAttribute] Orders.AscendingOrderContext context)
            {
                // The attribute token text is kept exactly as written in the source.
                return new Order.Item(context.attribute.Text, true);
            }

            public override Order.Item VisitDescendingOrder([NotNullAttribute] Orders.DescendingOrderContext context)
            {
                return new Order.Item(context.attribute.Text, false);
            }
        }

        private class WhenExpressionVisitor : OrdersBaseVisitor<string>
        {
            /// <summary>
            /// Rebuilds "left op right" with single spaces, so "&amp;Year&gt;2000" becomes
            /// "&amp;Year &gt; 2000".
            /// </summary>
            public override string VisitRelationalExpression([NotNullAttribute] Orders.RelationalExpressionContext context)
            {
                StringBuilder builder = new StringBuilder(Visit(context.left));
                builder.Append(" ");
                builder.Append(context.op.GetText());
                builder.Append(" ");
                builder.Append(Visit(context.right));
                return builder.ToString();
            }

            /// <summary>
            /// Logical operators are joined the same way, with the operator text as written, e.g.
            /// "&amp;A = 1 and &amp;B = 2".
            /// </summary>
            public override string VisitLogicalExpression([NotNullAttribute] Orders.LogicalExpressionContext context)
            {
                StringBuilder builder = new StringBuilder(Visit(context.left));
                builder.Append(" ");
                builder.Append(context.op.GetText());
                builder.Append(" ");
                builder.Append(Visit(context.right));
                return builder.ToString();
            }

            public override string VisitFieldExpression([NotNullAttribute] Orders.FieldExpressionContext context)
            {
                // The first child is visited directly, and the remaining children are appended as
                // written with no separator, so member access keeps its original form.
                StringBuilder result = new StringBuilder(Visit(context.GetChild(0)));
                foreach (var child in context.children.Skip(1))
                {
                    result.Append(child.GetText());
                }

                return result.ToString();
            }

            /// <summary>
            /// The alternatives are checked in a fixed order: variable, attribute or domain,
            /// number, string, then the boolean literals.
            /// </summary>
            public override string VisitField([NotNullAttribute] Orders.FieldContext context)
            {
                if (context.variable != null)
                {
                    return context.variable.Text;
                }

				if (context.attOrDomain != null)
					return context.attOrDomain.Text;

				if (context.number != null)
					return context.number.Text;

				if (context.@string != null)
					return context.@string.Text;

                // Boolean literals always come out lowercase, whatever their source casing.
                if (context.TRUE() != null)
                    return "true";

                if (context.FALSE() != null)
                    return "false";

                // Any other field form yields this placeholder text instead of throwing.
                return "Unsupported field";
            }
        }
    }
}
