// Stand-in for the host IDE SDK: what the parser checks: the model or object and the kind of expression.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Language.Parser;

namespace Artech.Architecture.Language.Parser
{
    public class ParserInfo
    {
        public ParserInfo(KBModel model, ParserType type)
        {
            Model = model;
            Type = type;
        }

        public ParserInfo(KBObject obj, ParserType type) : this(obj?.Model, type)
        {
            KBObject = obj;
        }

        public ParserInfo(ParserType type) : this((KBModel)null, type) { }

        /// <summary>Named values that tell the parser the context of the text (e.g. which grammar variant).</summary>
        public IDictionary<string, object> ContextInfo { get; } = new Dictionary<string, object>();

        public void SetContextInfo(string name, object value) => ContextInfo[name] = value;

        public KBModel Model { get; }
        public KBObject KBObject { get; }
        public ParserType Type { get; }
        public ICodeDocument CodeDocument { get; set; }
    }
}
