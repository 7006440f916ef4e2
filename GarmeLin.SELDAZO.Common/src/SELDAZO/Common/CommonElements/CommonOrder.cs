/*
 * Describes a named sort order built from an ordered list of attributes. It turns that list into
 * an order expression and into at most one order option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.ElementInterfaces;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonOrder : IComparable<CommonOrder>, IOrderOptionProvider
    {
        public const string OrderVariable = "OrderedBy";
        public const string OrderVariableName = "&OrderedBy";

        public abstract string GetName();

        protected abstract IBaseCollection<CommonOrderAttribute> GetAttributes();

        public string GenerateOrderExpression()
        {

            // Ascending attributes are written bare and descending ones in parentheses, joined by
            // spaces: A ascending and B descending give "A (B)".
            return string.Join(" ", GetAttributes().Select(a => a.GetAscending() ? a.GetAttributeName() : "(" + a.GetAttributeName() + ")").ToArray());
        }

        /// <summary>
        /// Returns 0 only when both orders have the same attribute count and every pair at the same
        /// index compares equal. A null other, or any difference, gives 1, so the result tells
        /// equality rather than order.
        /// </summary>
        public int CompareTo(CommonOrder other)
        {
            if (other == null)
            {
                return 1;
            }

            IBaseCollection<CommonOrderAttribute> attributes = GetAttributes();
            IBaseCollection<CommonOrderAttribute> otherAttributes = other.GetAttributes();
            int count = attributes.Count;
            if (count != otherAttributes.Count)
            {
                return 1;
            }

            for (int i = 0; i < count; i++)
            {
                if (attributes[i].CompareTo(otherAttributes[i]) != 0)
                {
                    return 1;
                }
            }

            return 0;
        }

        public List<OrderOption> GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();
            // With no attributes the list is empty. Otherwise it holds one option whose caption is
            // the name wrapped in double quotes, paired with the order expression.
            if (!GetAttributes().IsEmpty())
            {
                result.Add(new OrderOption("\"" + GetName() + "\"", GenerateOrderExpression()));
            }
            return result;
        }
    }
}
