/*
 * Supplies the default activity log class for web form nodes. If the properties resolve to a
 * knowledge base object, the value is read from this same property on that object; otherwise the
 * common activity log class property gives the value from the same property bag.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class WebFormNodeActivityLogClassProperty : Jalnora.SELDAZO.Common.ActivityLogClassProperty
	{
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
		protected WebFormNodeActivityLogClassProperty()
		{
			DefaultResolver = new DefaultResolverClass();
		}

		public static WebFormNodeActivityLogClassProperty Instance { get; } = new WebFormNodeActivityLogClassProperty();

		class DefaultResolverClass : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}
			/// <summary>
			/// Resuelve el default del Acitivity Log Class
			/// </summary>
			/// <param name="properties"></param>
			/// <param name="value"></param>
			/// <returns></returns>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBObject form = ResolverHelper.GetObject(properties);
				if (form != null)
				{
					// Reads the value stored on the owning object, so the node inherits its form's
					// setting.
					value = WebFormNodeActivityLogClassProperty.Instance.GetValue(form);
				}
				else
				{	//Call the regular default resolver
					// Without an owning object, the value comes from the common property through
					// the same bag.
					value = Jalnora.SELDAZO.Common.ActivityLogClassProperty.Instance.GetValue(properties);
				}
				// Always reports a resolved value, even when that value is null.
				return true;
			}
		}
	}
}
