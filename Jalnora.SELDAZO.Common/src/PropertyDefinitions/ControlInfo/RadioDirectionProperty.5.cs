/*
 * Defines a property holding a radio direction and exposes one shared instance of it.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common;
using Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class RadioDirectionProperty : Property<RadioDirection_Enum>
	{
		/// <summary>
		/// The initializer builds this object once, when the type is initialized, and every read
		/// returns that same object.
		/// </summary>
		public static RadioDirectionProperty Instance { get; } = new RadioDirectionProperty();
	}
}
