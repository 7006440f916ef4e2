/*
 * Default resolver for the string width property. When the context says to load from the typed
 * object, it reads the based-on object's GxWidth value. Otherwise, or when that object or value is
 * missing, it reports no default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class WidthProperty : Property<string>
	{
		internal class LocalDefaultResolver : IDefaultResolver
		{
			private IAttributeSizePropertyContextProxy context;

			public LocalDefaultResolver(IAttributeSizePropertyContextProxy c)
			{
				context = c;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				if (context.ShouldLoadDefaultFromTypedObject(properties))
				{
					KBObject typedObject = context.GetBasedOnKBObject(properties);
					if (typedObject != null)
					{
						value = typedObject.GetPropertyValue<string>("GxWidth");
					}
				}
				// True only when a non-null width was read. A false result leaves value null.
				return (value != null);
			}

			public string[] GetDependencies()
			{
				// AutoResize is declared as the only dependency, as in the height resolver.
				return new string[] { "AutoResize" };
			}
		}
	}
}
