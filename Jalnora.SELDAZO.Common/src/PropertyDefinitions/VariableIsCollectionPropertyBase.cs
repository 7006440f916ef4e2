/*
 * Base for the "IsCollection" boolean on variables, which defaults to false. Subclasses add any
 * category or resolvers, and the public Name lets other code read the flag by name.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class VariableIsCollectionPropertyBase :Property<bool>
	{
		public const string Name = "IsCollection";

		protected VariableIsCollectionPropertyBase() : base(Name, "Is collection")
		{
			DefaultValue = false;
		}
	}
}
