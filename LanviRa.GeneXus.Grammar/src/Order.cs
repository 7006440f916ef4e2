/*
 * Holds one parsed order as an ordered list of attribute items, each ascending or descending, with
 * an optional when condition kept as text, and turns it back into text.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.GeneXus.Grammar
{
    public class Order
    {
        public class Item
        {
            public readonly bool Ascending;
            public readonly string Name;

            public Item(string attributeName, bool ascending)
            {
                Ascending = ascending;
                Name = attributeName;
            }

            public override string ToString()
            {
                // A descending item is wrapped in parentheses, so a descending "B" prints as
                // "(B)".
                return Ascending ? Name : $"({Name})";
            }
        }

        public readonly List<Item> Attributes = new List<Item>();
        public string WhenCondition;

        public void Add(Item item)
        {
            Attributes.Add(item);
        }

        public override string ToString()
        {
            // When WhenCondition is null the text ends with a trailing space, e.g. "A,(B) ".
            return string.Join(",", Attributes.Select(x => x.ToString())) + " " + WhenCondition;
        }
    }
}
