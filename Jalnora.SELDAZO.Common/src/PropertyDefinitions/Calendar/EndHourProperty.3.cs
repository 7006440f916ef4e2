/*
 * Declares an integer end-hour property with no members of its own; its static constructor assigns
 * a new EndHourProperty to Instance.
 */
using Artech.Common.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class EndHourProperty : Property<int>
	{
		static EndHourProperty()
		{
			Instance = new EndHourProperty();
		}
	}

}
