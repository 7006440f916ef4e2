/*
 * Places the shared UniqueProperty under the "item\Grid" category and exposes one static Instance
 * and its definition.
 */
using Artech.Architecture.Common.Objects;

namespace GarmeLin.SELDAZO.Common.ExtendProperties
{
	public class UniqueProperty : Jalnora.SELDAZO.Common.ExtendProperties.UniqueProperty
	{
		/// <summary>
		/// Reads from Instance on each access, so it reflects the category set in the constructor.
		/// </summary>
		public static Artech.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

		public static UniqueProperty Instance { get; } = new UniqueProperty();

		public UniqueProperty()
			: base()
		{
			Category = "item\\Grid";
		}

	}
}
