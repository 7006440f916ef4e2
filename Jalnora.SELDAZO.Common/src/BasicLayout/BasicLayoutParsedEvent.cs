using Jalnora.SELDAZO.Common.CommonElements;

namespace Jalnora.SELDAZO.Common.BasicLayout
{
	/// <summary>
	/// An Event or Sub read from a layout object's events source. Its body is the code placed at
	/// the beginning of the generated method of the same name; it adds no end code.
	/// </summary>
	public class BasicLayoutParsedEvent : CommonEvent
	{
		public BasicLayoutParsedEvent(string name, string eventType, string code)
		{
			Name = name;
			EventType = eventType;
			Code = code;
		}

		public string Name { get; }

		/// <summary>
		/// CommonEvent.TypeValues.Event or CommonEvent.TypeValues.Sub.
		/// </summary>
		public string EventType { get; }

		public string Code { get; }

		public override string GetName() => Name;

		public override string GetEventType() => EventType;

		public override string GetBeginCode() => Code;

		public override string GetEndCode() => string.Empty;

		/// <summary>
		/// Layout events are always used, in grid layouts too.
		/// </summary>
		public override bool GetUseInWorkWith() => true;
	}
}
