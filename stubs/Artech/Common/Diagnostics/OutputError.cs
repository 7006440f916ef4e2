// Stand-in for the host IDE SDK: an output message with a code and positions.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Location;

namespace Artech.Common.Diagnostics
{
    public class OutputError : BaseMessage
    {
        public OutputError(string text, MessageLevel level, params IPosition[] position) : base(text, level)
        {
            Positions = position ?? new IPosition[0];
        }

        public OutputError(string text, params IPosition[] position) : this(text, MessageLevel.Error, position) { }

        public OutputError(string code, string text, MessageLevel level, params IPosition[] position) : this(text, level, position)
        {
            Code = code;
        }

        public string Code { get; }
        public string ErrorCode => Code;
        public IPosition[] Positions { get; }

        /// <summary>The first position the message points at (null when none).</summary>
        public IPosition Position => Positions.FirstOrDefault();
    }
}
