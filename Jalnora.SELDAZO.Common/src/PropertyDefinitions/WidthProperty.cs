/*
 * Abstract width property under owner Appearance. Its default is the based-on object's GxWidth,
 * taken only when the context proxy allows loading from the typed object. Visibility and
 * validation come from HasAutoresizeVisibleResolver and MeasureValidResolver.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class WidthProperty : Property<string>
	{
		public const string Name = "Width";

		internal class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			private readonly IAttributeSizePropertyContextProxy context;

			public LocalDefaultResolver(IAttributeSizePropertyContextProxy c)
			{
				context = c;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				// Without the proxy's approval, or without a based-on object, no default is given.
				if (context.ShouldLoadDefaultFromTypedObject(properties))
				{
					KBObject basedOnKBObject = context.GetBasedOnKBObject(properties);
					if (basedOnKBObject != null)
					{
						value = basedOnKBObject.GetPropertyValue<string>("GxWidth");
					}
				}
				// Returns false when no value was found, including when the based-on object has no
				// GxWidth.
				return value != null;
			}

			/// <summary>
			/// Declares AutoResize as the only dependency.
			/// </summary>
			public string[] GetDependencies() { return ["AutoResize"]; }
		}

		protected WidthProperty(IAttributeSizePropertyContextProxy context)
			: base(Name, "Width")
		{
			Category = "owner\\Appearance";
			DefaultResolver = new LocalDefaultResolver(context);
			VisibleResolver = new HasAutoresizeVisibleResolver();
			ValidResolver = new MeasureValidResolver();
		}
	}
}
