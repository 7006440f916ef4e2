/*
 * Supplies the default for the boolean auto-resize property. It is false when the owning property
 * forces it. Otherwise it is the based-on object's auto-resize value, or true when no based-on
 * object is found.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class AutoResizeProperty : Property<bool>
	{
		internal class LocalDefaultResolver : IDefaultResolver
		{
			public LocalDefaultResolver(AutoResizeProperty autoresizeProperty)
			{
				_autoResizeProperty = autoresizeProperty;
			}

			private AutoResizeProperty _autoResizeProperty;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				if (_autoResizeProperty.ForceValueToFalse(properties))
				{
					value = false;
					// Every path returns true, so this resolver always provides a default.
					return true;
				}

				IAttributeSizePropertyContextProxy helper = _autoResizeProperty.GetSizeableHelper();
				KBObject basedOnObject = helper.GetBasedOnKBObject(properties);
				if (basedOnObject != null)
				{
					// Reads this same property, by Name, from the based-on object, so the default
					// follows the object the control is based on.
					value = basedOnObject.GetPropertyValue<bool>(Name);
				}
				else
				{
					value = true;
				}

				return true;
			}

			public string[] GetDependencies()
			{
				// Null here means no dependencies are declared.
				return null;
			}
		}
	}
}
