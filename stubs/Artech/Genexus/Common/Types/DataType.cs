// Stand-in for the host IDE SDK: a data type written as text, e.g. "Numeric(10.2)", "Character(20)", "Date".
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace Artech.Genexus.Common.Types
{
    public class DataType
    {
        private static readonly Dictionary<string, eDBType> s_names = new Dictionary<string, eDBType>(StringComparer.OrdinalIgnoreCase)
        {
            { "Numeric", eDBType.NUMERIC }, { "Character", eDBType.CHARACTER }, { "VarChar", eDBType.VARCHAR },
            { "LongVarChar", eDBType.LONGVARCHAR }, { "Date", eDBType.DATE }, { "DateTime", eDBType.DATETIME },
            { "Boolean", eDBType.BOOLEAN }, { "Blob", eDBType.BLOB }, { "Binary", eDBType.BINARY },
        };

        private readonly ITypedObject m_typed;

        public DataType(ITypedObject typed)
        {
            m_typed = typed;
        }

        public override string ToString()
        {
            string name = s_names.FirstOrDefault(p => p.Value == m_typed.Type).Key ?? m_typed.Type.ToString();
            switch (m_typed.Type)
            {
                case eDBType.NUMERIC:
                    return name + "(" + m_typed.Length + "." + m_typed.Decimals + ")" + (m_typed.Signed ? "-" : string.Empty);
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    return name + "(" + m_typed.Length + ")";
                default:
                    return name;
            }
        }

        /// <summary>Sets the type written in text on the object; false when the text names no type.</summary>
        public static bool ParseInto(KBModel model, string text, ITypedObject target)
        {
            if (string.IsNullOrWhiteSpace(text) || target == null)
                return false;
            var m = System.Text.RegularExpressions.Regex.Match(text.Trim(), @"^(\w+)\s*(?:\(\s*(\d+)(?:\.(\d+))?\s*\)\s*(-)?)?$");
            if (!m.Success || !s_names.TryGetValue(m.Groups[1].Value, out eDBType type))
                return false;
            target.Type = type;
            if (m.Groups[2].Success)
                target.Length = int.Parse(m.Groups[2].Value);
            target.Decimals = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
            target.Signed = m.Groups[4].Success;
            return true;
        }
    }
}
