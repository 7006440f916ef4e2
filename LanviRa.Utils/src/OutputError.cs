/*
 * Turns a Message into a diagnostic output entry at a chosen severity. OutputError defaults to
 * Error, while OutputMessage and OutputWarning pass Message and Warning down the same constructor
 * chain. Each chain copies the message code and text, plus any source positions.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;

namespace LanviRa.Utils
{
    public partial class OutputError : Artech.Common.Diagnostics.OutputError
    {
        public OutputError(Message msg) : this(msg.Code, msg.Text, MessageLevel.Error) { }
        public OutputError(Message msg, params IPosition[] position) : this(msg.Code, msg.Text, MessageLevel.Error, position) { }

        /// <summary>
        /// Lets derived types pick the level. When no positions are passed, params supplies an
        /// empty array.
        /// </summary>
        internal OutputError(Message msg, MessageLevel level, params IPosition[] position) : this(msg.Code, msg.Text, level, position) { }
    }

    public class OutputMessage : OutputError
    {
        public OutputMessage(Message msg) : base(msg, MessageLevel.Message) { }
        public OutputMessage(Message msg, params IPosition[] position) : base(msg.Code, msg.Text, MessageLevel.Message, position) { }
    }

    public class OutputWarning : OutputError
    {
        public OutputWarning(Message msg) : base(msg, MessageLevel.Warning) { }
        public OutputWarning(Message msg, params IPosition[] position) : base(msg.Code, msg.Text, MessageLevel.Warning, position) { }
    }
}
