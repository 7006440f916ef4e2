/*
 * Exposes one shared StandardActivityTypeProperty built by the static constructor. Its nested
 * resolver defaults the value to None and declares "gxobject" as its dependency.
 */
using Jalnora.Common.Properties;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class StandardActivityTypeProperty: Property<StandardActivityType>
	{
		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// Always reports success, so a default of None is always available.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value) 
			{
				value = StandardActivityType.None;

				return true;
			}
		}

		public static StandardActivityTypeProperty Instance
		{
			get 
			{
				return instance;
			}
		}

		static StandardActivityTypeProperty()
		{
			instance = new StandardActivityTypeProperty();
			dependencies = new string[] { "gxobject" };
		}
	}
}
