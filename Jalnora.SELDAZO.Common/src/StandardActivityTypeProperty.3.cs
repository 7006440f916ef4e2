/*
 * Keeps one shared StandardActivityTypeProperty, created in the static constructor, and a nested
 * default resolver that always answers StandardActivityType.None.
 */
#region Using Directives

using LanviRa.Utils;
using Artech.Common.Properties;

#endregion

namespace Jalnora.SELDAZO.Common
{
	public class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		#region Static

		private static StandardActivityTypeProperty s_instance;

		private static string[] dependencies;

		public static new StandardActivityTypeProperty Instance
		{
			get { return StandardActivityTypeProperty.s_instance; }
		}

		static StandardActivityTypeProperty()
		{
			s_instance = new StandardActivityTypeProperty();
			dependencies = new string[] { "gxobject" };
		}

        private class LocalDefaultResolver : IDefaultResolver
        {
            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Ignores the property bag entirely, so the default is None whatever the owning
                // object is, and success is reported unconditionally.
                value = StandardActivityType.None;
                return true;
            }
        }
		#endregion
    }
}
