// Its callers are OrderNode, SimpleOrderNode, OrdersNode and GridNode (shape of 008's CommonOrders.OrderOption).
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// One sort choice of a grid: either attribute-based, with a direction, or a literal order
    /// expression.
    /// </summary>
    public class OrderOption
    {
        public OrderOption(string descriptionExpression, Attribute attribute, bool ascending)
        {
            DescriptionExpression = descriptionExpression;
            Attribute = attribute;
            Ascending = ascending;
            Expression = null;
        }

        public OrderOption(string descriptionExpression, string expression)
        {
            DescriptionExpression = descriptionExpression;
            Attribute = null;
            Ascending = false;
            Expression = expression;
        }

        public string DescriptionExpression { get; set; }

        public string Expression { get; set; }

        public Attribute Attribute { get; set; }

        public bool Ascending { get; set; }

        /// <summary>
        /// Attribute form: ascending gives "Name", descending gives "(Name)". A non-empty
        /// Expression takes precedence.
        /// </summary>
        public string GenerateExpression()
        {
            if (string.IsNullOrEmpty(Expression))
            {
                return Ascending ? Attribute.Name : "(" + Attribute.Name + ")";
            }
            return Expression;
        }
    }
}
