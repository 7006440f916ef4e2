/*
 * Adds constructors that build a diagnostic from a Message's formatted code and text, at error
 * level unless given one. OutputMessage and OutputWarning derive from it and fix the level to
 * Message or Warning.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;

namespace LanviRa.Utils
{
	public partial class OutputError : Artech.Common.Diagnostics.OutputError
	{
		public OutputError(Message msg)
			: this(msg.FormattedCode, msg.Text, MessageLevel.Error)
		{
		}

		public OutputError(Message msg, params IPosition[] position)
			: this(msg.FormattedCode, msg.Text, MessageLevel.Error, position)
		{
		}

		/// <summary>
		/// The internal constructor lets the derived types pass their own level with a Message.
		/// </summary>
		internal OutputError(Message msg, MessageLevel level, params IPosition[] position)
			: this(msg.FormattedCode, msg.Text, level, position)
		{
		}
	}

	public class OutputMessage : OutputError
	{
		/// <summary>
		/// Without positions this takes the internal Message overload, passing an empty position
		/// array.
		/// </summary>
		public OutputMessage(Message msg)
			: base(msg, MessageLevel.Message)
		{
		}

		public OutputMessage(Message msg, params IPosition[] position)
			: base(msg.FormattedCode, msg.Text, MessageLevel.Message, position)
		{
		}
	}

	public class OutputWarning : OutputError
	{
		public OutputWarning(Message msg)
			: base(msg, MessageLevel.Warning)
		{
		}

		public OutputWarning(Message msg, params IPosition[] position)
			: base(msg.FormattedCode, msg.Text, MessageLevel.Warning, position)
		{
		}
	}
}
