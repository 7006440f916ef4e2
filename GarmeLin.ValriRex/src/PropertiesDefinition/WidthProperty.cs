/*
 * Exposes one shared width property definition, built once and read through Instance, subclassing
 * the library's own width property type.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.PropertiesDefinition
{
	public class WidthProperty : global::Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
	{
		private static WidthProperty instance;

		public static WidthProperty Instance
		{
			get { return instance; }
		}
		/// <summary>
		/// The static constructor runs before Instance is first read, so callers always get this
		/// object.
		/// </summary>
		static WidthProperty() { instance = new WidthProperty(); }
	}
}
