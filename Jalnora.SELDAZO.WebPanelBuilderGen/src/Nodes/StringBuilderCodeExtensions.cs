// The StringBuilder helpers AppendCmdLine/AppendLineFormat; their callers are the WebFormNode start-event and initialization code generators (WebFormNode_Events.cs, WebFormNode.Initialization.cs).
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	internal static class StringBuilderCodeExtensions
	{
		// One generated command per line.
		internal static StringBuilder AppendCmdLine(this StringBuilder sb, string command)
		{
			return sb.AppendLine(command);
		}

		// A formatted line of generated code, ended by a line break.
		internal static StringBuilder AppendLineFormat(this StringBuilder sb, string format, params object[] args)
		{
			return sb.AppendFormat(format, args).AppendLine();
		}
	}
}
