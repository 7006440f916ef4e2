// Stand-in for the host IDE SDK: the list of fixed values of a control (value and description pairs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class CT_GXTXVAL_type
    {
        public List<KeyValuePair<string, string>> Data { get; } = new List<KeyValuePair<string, string>>();

        public void Add(string value, string description) => Data.Add(new KeyValuePair<string, string>(value, description));
    }
}
