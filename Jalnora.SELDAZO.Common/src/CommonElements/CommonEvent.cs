/*
 * Abstract contract that describes an event or subroutine by name, type, begin and end code and a
 * work-with flag, with nested constant groups for event names, type keywords and begin/end
 * location keys.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.CommonElements
{
	public abstract class CommonEvent
	{
		public static class NameValues
		{
			#region Constants
			public const string Start = "Start";
			public const string Refresh = "Refresh";
			public const string Load = "Load";
			public const string MainGridLoad = "[MainGrid.Load]";
			#endregion
		}

		public static class TypeValues
		{
			#region Constants
			public const string Event = "Event";
			public const string Sub = "Sub";
			#endregion
		}

		public static class EventLocations
		{
			#region Constants
			/// <summary>
			/// Location keys are lowercase, unlike the capitalized event names and type keywords
			/// above.
			/// </summary>
			public const string Begin = "begin";
			public const string End = "end";
			#endregion
		}

		public abstract string GetName();
		public abstract string GetEventType();
		public abstract string GetBeginCode();
		public abstract string GetEndCode();
		public abstract bool GetUseInWorkWith();
	}
}
