/*
 * Defines the abstract EmptyItemText property. Its default text is chosen by a resolver using the
 * proxy's filter-context check, and its visibility comes from EmptyItemTextVisibleResolver.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EmptyItemTextProperty : Property<string>
	{
		#region PropertyName
		public const string PropertyName = "EmptyItemText";
		#endregion

		#region Constructors
		protected EmptyItemTextProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
		{
			Description = @"Text of the ""empty item"" (when EmptyItem is true).";
			DefaultResolver = new EmptyItemTextDefaultResolver(proxy);
			VisibleResolver = new EmptyItemTextVisibleResolver(proxy);
		}
		#endregion
	}

	#region EmptyItemTextDefaultResolver
	class EmptyItemTextDefaultResolver : IDefaultResolver
	{
		private readonly IControlInfoResolverProxy proxy;

		public EmptyItemTextDefaultResolver(IControlInfoResolverProxy proxy)
		{
			this.proxy = proxy;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// Both branches yield a value and the method returns true, so a default always exists.
			// The choice rests only on the proxy's filter check, not on any listed dependency.
			if (proxy.IsInFilterContext(properties))
			{
				value = "GX_AllItems";
			}
			else
			{
				value = "GX_EmptyItemText";
			}
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { };
		}
	}
	#endregion
}
