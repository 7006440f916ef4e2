/*
 * Declares an abstract string-valued description property; it adds no members, so all of its
 * behavior comes from Property<string>.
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
	public abstract class DescriptionProperty : Property<string>
	{
	}
}
