// Stand-in for the host IDE SDK: a message written to the output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Diagnostics
{
    public class BaseMessage
    {
        public BaseMessage(string text, MessageLevel level)
        {
            Text = text;
            Level = level;
        }

        public string Text { get; set; }
        public MessageLevel Level { get; }
        public override string ToString() => Text;
    }
}
