/*
 * Defines the boolean AutoResize property, whose default is worked out per property bag. A
 * subclass can force the default to false. Otherwise the default is copied from the AutoResize
 * value of the object the item is based on, or is true when there is no such object. A separate
 * visibility resolver shows dependent properties only while AutoResize is false.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class AutoResizeProperty : LanviRa.Utils.Property<bool>
	{
		public const string Name = "AutoResize";

		public abstract IAttributeSizePropertyContextProxy GetSizeableHelper();

		public abstract bool ForceValueToFalse(IPropertyBag properties);

		protected AutoResizeProperty() : base(Name, "Auto Resize")
		{
			this.Category = Categories.Appearance;
			DefaultResolver = new LocalDefaultResolver(this);
		}

		internal class LocalDefaultResolver : IDefaultResolver
		{
			private readonly AutoResizeProperty _autoResizeProperty;

			public LocalDefaultResolver(AutoResizeProperty autoresizeProperty)
			{
				_autoResizeProperty = autoresizeProperty;
			}
			#region IDefaultResolver Members

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Checked first, so forcing to false overrides any value the based-on object
				// holds.
				if(_autoResizeProperty.ForceValueToFalse(properties))
				{
					value = false;
				}
				else
				{
					KBObject basedOnKBObject = _autoResizeProperty.GetSizeableHelper().GetBasedOnKBObject(properties);
					// Example: if the based-on object has AutoResize false, the default here is
					// false. With no based-on object, the default is true.
					if (basedOnKBObject != null)
						value = basedOnKBObject.GetPropertyValue<bool>(AutoResizeProperty.Name);
					else
						value = true;
				}
				return true;
			}
			#endregion

			#region IResolver Members

			public string[] GetDependencies()
			{
				return null;
			}

			#endregion
		}
	}

	public class HasAutoresizeVisibleResolver : IVisibleResolver
	{
		#region IVisibleResolver Members

		public string[] GetDependencies()
		{
			return new string[] { AutoResizeProperty.Name };
		}

		/// <summary>
		/// Visible only when AutoResize is off, for properties that apply to manually sized items.
		/// </summary>
		public bool IsVisible(IPropertyBag properties)
		{
			return !properties.GetPropertyValue<bool>(AutoResizeProperty.Name);
		}

		#endregion
	}
}
