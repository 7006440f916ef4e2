/*
 * Provides a shared StandardActivityTypeProperty instance together with a default resolver. The
 * resolver declares gxobject as its dependency, although the default it returns never reads the
 * bag.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Common.Framework;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.Common
{
	public class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		public static StandardActivityTypeProperty Instance { get; } = new StandardActivityTypeProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;

		static StandardActivityTypeProperty()
		{
			dependencies = new string[] { "gxobject" };
		}

		#region Local class

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies() => dependencies;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Every bag gets None as its default, and the method returns true, so a default is
				// always reported.
				value = StandardActivityType.None;
				return true;
			}
		}
		#endregion
	}
}
