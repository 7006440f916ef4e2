/*
 * Provides one shared StandardActivityType property, created in the static constructor and exposed
 * with its definition through static getters. Its nested resolver names gxobject as its dependency
 * and always supplies None as the default.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Common;

namespace Jalnora.SELDAZO.Common
{
	public class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		private static readonly StandardActivityTypeProperty s_instance;
		private static readonly string[] dependencies;

		public static StandardActivityTypeProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Ignores the property bag and returns true, so a default of None is reported for
				// every object.
				value = StandardActivityType.None;
				return true;
			}
		}

		static StandardActivityTypeProperty()
		{
			s_instance = new StandardActivityTypeProperty();
			dependencies = new string[] { "gxobject" };
		}
	}
}
