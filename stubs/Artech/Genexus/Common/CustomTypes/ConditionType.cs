// Stand-in for the host IDE SDK: a property value holding conditions (parsed with the condition parser).
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;

namespace Artech.Genexus.Common.CustomTypes
{
    public class ConditionType : ParseableString
    {
        public ConditionType(ParseableString parseable, ParserType parserType) : base(parseable?.Parent, parseable?.Data)
        {
            ParserType = parserType;
        }

        public ConditionType(KBObject parent, string data) : base(parent, data)
        {
            ParserType = ParserType.Condition;
        }

        public ParserType ParserType { get; }
    }
}
