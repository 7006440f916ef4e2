/*
 * Defines three string properties for a control's title and its checked and unchecked values, each
 * exposing one shared Instance.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	using LanviRa.Utils;
	using Artech.Genexus.Common.Exceptions;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework;
	using Artech.Genexus.Common.Properties.ATT;
	using Artech.Genexus.Common.Resolvers;
	using LanviRa.Utils.PropertiesDefinition;

	public class ControlTitleProperty : Property<string>
	{
		/// <summary>
		/// Read-only and assigned once in the static constructor, so every caller gets the same
		/// definition object.
		/// </summary>
		public static ControlTitleProperty Instance { get; }

		static ControlTitleProperty()
		{
			Instance = new ControlTitleProperty();
		}
	}
	public class CheckedValueProperty : Property<string>
	{
		public static CheckedValueProperty Instance { get; }

		static CheckedValueProperty()
		{
			Instance = new CheckedValueProperty();
		}
	}
	public class UncheckValueProperty : Property<string>
	{
		public static UncheckValueProperty Instance { get; }

		static UncheckValueProperty()
		{
			Instance = new UncheckValueProperty();
		}
	}
}
