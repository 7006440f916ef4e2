/*
 * Base for configuration properties whose value is picked from a fixed list. Subclasses supply
 * ItemValues and, optionally, ItemDescriptions. Values builds the pick list once from these,
 * headed by an empty entry when EmptyItem is set, and GetItem looks an entry up by its value.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class ComboCfgProperty : CfgProperty
    {
        public struct ComboValue
        {
            public string Value;
            public string Description;

            public ComboValue(string value, string description)
            {
                Value = value;
                Description = description;
            }

            public override string ToString()
            {
                return Description;
            }
        }

        public const string EmptyValue = "";

        /// <summary>
        /// Built on the first read of Values and reused afterwards, so later changes to ItemValues
        /// or ItemDescriptions are not picked up.
        /// </summary>
        private List<ComboValue> m_values;

        protected abstract string[] ItemValues { get; }

        protected virtual string[] ItemDescriptions { get; }

        public virtual bool EmptyItem { get; }

        public virtual string EmptyItemDescription { get; } = "";

        public List<ComboValue> Values
        {
	        get
	        {
		        if (m_values == null)
		        {
			        m_values = new List<ComboValue>();
			        if (EmptyItem)
				        m_values.Add(new ComboValue(EmptyValue, EmptyItemDescription));

			        if (ItemDescriptions == null)
			        {
				        m_values.AddRange(ItemValues.Select(x => new ComboValue(x, x)).ToList());
			        }
			        else
			        {
				        // Descriptions are paired with values by index, so ItemDescriptions needs
				        // at least as many entries as ItemValues or this indexing throws.
				        for (int i = 0; i < ItemValues.Length; i++)
				        {
					        m_values.Add(new ComboValue(ItemValues[i], ItemDescriptions[i]));
				        }
			        }
		        }
		        return m_values;
	        }
        }

		public ComboValue GetItem(string value)
        {
            // A null value maps to the empty entry when one exists. An unmatched value yields a
            // default ComboValue whose fields are both null.
            if (value == null && EmptyItem)
                value = string.Empty;
            return Values.FirstOrDefault(x => x.Value == value);
        }
    }
}
