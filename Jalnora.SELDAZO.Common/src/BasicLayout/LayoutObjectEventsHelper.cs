using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonElements;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.BasicLayout
{
	/// <summary>
	/// Reads the events of a layout object and merges events into an object's events source.
	/// </summary>
	public static class LayoutObjectEventsHelper
	{
		/// <summary>
		/// Every Event and Sub block of the parser's text, in source order; text outside the blocks
		/// is ignored.
		/// </summary>
		public static List<BasicLayoutParsedEvent> GetParsedMethods(BasicParser parser)
		{
			return CodeFragment.GetParsedEventLines(parser.Text)
				.OfType<MethodCode>()
				.Select(m => new BasicLayoutParsedEvent(m.Name, GetEventType(m.Type), m.Source))
				.ToList();
		}

		/// <summary>
		/// Each event's begin code goes at the start and its end code at the end of the block of
		/// the same kind and name (ignoring case) in the source. An event with no such block is
		/// appended as a new block holding its begin and end code.
		/// </summary>
		public static string AddEventNodesToObjectSource(string source, IEnumerable<CommonEvent> events)
		{
			List<CodeFragment> fragments = CodeFragment.GetParsedEventLines(source ?? string.Empty);

			foreach (CommonEvent commonEvent in events)
			{
				MethodType_Enum type = GetMethodType(commonEvent.GetEventType());
				MethodCode method = fragments.OfType<MethodCode>().FirstOrDefault(m => m.Type == type && string.Equals(m.Name, commonEvent.GetName(), StringComparison.OrdinalIgnoreCase));
				if (method == null)
				{
					method = new MethodCode(commonEvent.GetName(), new string[0], type, null, null, string.Empty, string.Empty, null, false);
					fragments.Add(method);
				}

				List<string> lines = new List<string>();
				if (!string.IsNullOrEmpty(commonEvent.GetBeginCode()))
					lines.Add(commonEvent.GetBeginCode().TrimEnd('\r', '\n'));
				if (!string.IsNullOrEmpty(method.Source))
					lines.Add(method.Source);
				if (!string.IsNullOrEmpty(commonEvent.GetEndCode()))
					lines.Add(commonEvent.GetEndCode().TrimEnd('\r', '\n'));
				method.Source = string.Join(Environment.NewLine, lines);
			}

			return string.Join(Environment.NewLine, fragments.Select(f => f.ToString()));
		}

		static string GetEventType(MethodType_Enum type)
		{
			return type == MethodType_Enum.Subroutine ? CommonEvent.TypeValues.Sub : CommonEvent.TypeValues.Event;
		}

		static MethodType_Enum GetMethodType(string eventType)
		{
			return string.Equals(eventType, CommonEvent.TypeValues.Sub, StringComparison.OrdinalIgnoreCase) ? MethodType_Enum.Subroutine : MethodType_Enum.Event;
		}
	}
}
