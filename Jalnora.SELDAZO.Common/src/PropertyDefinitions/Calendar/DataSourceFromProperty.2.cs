/*
 * Declares the abstract calendar property holding a DataSourceFromValues choice, which the
 * visibility resolvers in other calendar properties compare against.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDescriptorEditors;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract class DataSourceFromProperty : Property<DataSourceFromValues>
	{
	}
}
