/*
 * Binds a named value to a property of some object through reflection and propagates changes to
 * synchronized definitions. The generic subclass reads and writes the property typed as T, sets
 * Changed when a write alters it, and copies its new value as a string to each synchronized item.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class LayoutItemDefinition
	{
		public readonly string Name;
		protected readonly List<LayoutItemDefinition> SynchedItems;
		protected readonly object Obj;
		public bool Changed { get; protected set; }

		public bool OfType(Type type)
		{
			// False when Obj is null, since IsAssignableFrom returns false for a null type.
			return type.IsAssignableFrom(Obj?.GetType());
		}

		protected LayoutItemDefinition(string name, object obj, IEnumerable<LayoutItemDefinition> synchedItems)
		{
			Name = name;
			Obj = obj;
			if (synchedItems != null)
				SynchedItems = new List<LayoutItemDefinition>(synchedItems);
		}

		public IEnumerable<LayoutItemDefinition> Items
		{
			get
			{
				// Yields this definition first, then the synchronized ones in their given order.
				yield return this;
				if (SynchedItems != null)
					foreach (var item in SynchedItems)
						yield return item;
			}
		}

		public abstract string ValueAsString { get; set; }
	}

    public class LayoutItemDefinition<T> : LayoutItemDefinition
	{
		private readonly PropertyInfo PropertyInfo;

		public LayoutItemDefinition(string name, object obj, string propertyName)
			: this(name, obj, propertyName, null)
		{
		}

		public LayoutItemDefinition(string name, object obj, string propertyName, IEnumerable<LayoutItemDefinition> synchedItems)
			: base(name, obj, synchedItems)
		{
			// GetProperty with a return type finds only a property declared exactly as T;
			// otherwise PropertyInfo stays null.
			PropertyInfo = obj.GetType().GetProperty(propertyName, typeof(T));
		}

		public override string ValueAsString
		{
			get { return Value?.ToString(); }
			set { Value = Property<T>.ConvertTo(value, PropertyInfo?.Name); }
		}

		public T Value
		{
			get { return (T) PropertyInfo.GetValue(Obj, null); }
			set
			{
				// Writing an equal value leaves Changed alone but still pushes the value to
				// synchronized items; null over null returns before either step.
				var oldValue = Value;
				if ((value == null) && (oldValue == null))
					return;

				if ((value == null) || (oldValue == null) || !oldValue.Equals(value))
				{
					Changed = true;
					PropertyInfo.SetValue(Obj, value, null);
				}

				if (SynchedItems != null)
					foreach (var item in SynchedItems)
						item.ValueAsString = ValueAsString;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", Name, Value);
		}
	}
}
