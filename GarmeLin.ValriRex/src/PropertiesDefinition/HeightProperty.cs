/*
 * Exposes one shared height property definition, built once and read through Instance, subclassing
 * the library's own height property type.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.PropertiesDefinition
{
	public class HeightProperty : global::Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
	{
		private static HeightProperty instance;

		public static HeightProperty Instance
		{
			get { return instance; }
		}
		/// <summary>
		/// The static constructor runs before Instance is first read, so callers always get this
		/// object.
		/// </summary>
		static HeightProperty() { instance = new HeightProperty(); }
	}
}
