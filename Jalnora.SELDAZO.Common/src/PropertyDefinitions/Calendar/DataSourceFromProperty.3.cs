/*
 * Declares an abstract property typed by DataSourceFromValues, with no members of its own; the
 * data-provider property's visibility checks its value.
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
	public abstract class DataSourceFromProperty : Property<DataSourceFromValues>
	{
	}
}
