/*
 * Declares an abstract property that holds a parsed attribute list and is stored under the
 * "InstantiatedAttributes" name.
 */
using Artech.Genexus.Common.CustomTypes;

using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
	{
		public static readonly string PropertyName = "InstantiatedAttributes";
	}
}
