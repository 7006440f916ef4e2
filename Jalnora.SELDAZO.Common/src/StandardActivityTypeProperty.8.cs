/*
 * Defines a property for StandardActivityType values whose default resolver supplies None.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		private static StandardActivityTypeProperty m_instance = new StandardActivityTypeProperty();
		private static string[] m_dependencies = new string[] { "gxobject" };

		public static StandardActivityTypeProperty Instance
		{
			get { return m_instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return m_dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The bag is not read: the default is always None and the call always reports
				// success, so the property never lacks a default.
				value = StandardActivityType.None;
				return true;
			}
		}
	}
}
