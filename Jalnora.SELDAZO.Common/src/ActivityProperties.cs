/*
 * Defines two properties, "StandardActivityType" and "UserActivity", each kept as one static
 * instance made in its static constructor and exposing its definition through PropertyDefinition.
 * Only the activity-type property installs a nested resolver, which supplies its default and names
 * the property it depends on.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		/// <summary>
		/// Built once by the static constructor and returned by Instance.
		/// </summary>
		private static StandardActivityTypeProperty s_instance;

		private static string[] s_dependencies;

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
				// Reading Definition through Instance means the static constructor has already
				// created the object.
				return Instance.Definition;
			}
		}
		private StandardActivityTypeProperty() : base("StandardActivityType")
		{
			DefaultResolver = new LocalDefaultResolver();
		}

		static StandardActivityTypeProperty()
		{
			s_instance = new StandardActivityTypeProperty();
			// The default is tied to the "gxobject" property, so it is resolved again when that
			// changes.
			s_dependencies = new string[] { "gxobject" };
		}
		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public string[] GetDependencies()
			{
				// Hands out the shared static array rather than a copy.
				return s_dependencies;
			}

			/// <summary>
			/// The default is always StandardActivityType.None, and a value is always reported.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = StandardActivityType.None;
				return true;
			}
		}
	}

	public class UserActivityProperty : Property<string>
	{
		private static UserActivityProperty s_instance;

		public static UserActivityProperty Instance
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
		private UserActivityProperty() : base("UserActivity")
		{
		}

		static UserActivityProperty()
		{
			s_instance = new UserActivityProperty();
		}
	}
}
