/*
 * Default resolver for the string height property. When the context says defaults come from the
 * typed object, it reads the based-on object's GxHeight value. Otherwise, or when nothing is
 * found, it reports no default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class HeightProperty : Property<string>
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
					KBObject objKb = context.GetBasedOnKBObject(properties);
					if (objKb != null)
						value = objKb.GetPropertyValue<string>("GxHeight");
				}
				// True only when a non-null height was read. An empty but non-null string still
				// counts as a default.
				return (value != null);
			}

			public string[] GetDependencies()
			{
				// AutoResize is declared as the only dependency of this default.
				return new string[] { "AutoResize" };
			}
		}
    }
}
