// Stand-in for the host IDE SDK: the list of fixed values of a control (value and description pairs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class CT_GXTXVAL_type
    {
        public CT_GXTXVAL_type() { }

        /// <summary>Values read from their text: "value:description" items separated by commas (a value alone describes itself).</summary>
        public CT_GXTXVAL_type(string data)
        {
            foreach (string item in (data ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = item.IndexOf(':');
                Add(colon < 0 ? item.Trim() : item.Substring(0, colon).Trim(), colon < 0 ? item.Trim() : item.Substring(colon + 1).Trim());
            }
        }

        public List<KeyValuePair<string, string>> Data { get; set; } = new List<KeyValuePair<string, string>>();

        public override string ToString() => string.Join(",", Data.Select(d => d.Key + ":" + d.Value));

        public void Add(string value, string description) => Data.Add(new KeyValuePair<string, string>(value, description));
    }
}
