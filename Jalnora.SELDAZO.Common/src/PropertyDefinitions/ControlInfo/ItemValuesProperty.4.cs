/*
 * Declares an abstract property typed as BasedOnReference and stored under the "ItemValues" name;
 * it adds no behavior beyond that name constant.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Entities;
using Artech.Common.Framework.Commands;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemValuesProperty : Property<BasedOnReference>
	{
		public static readonly string PropertyName = "ItemValues";
	}
}
