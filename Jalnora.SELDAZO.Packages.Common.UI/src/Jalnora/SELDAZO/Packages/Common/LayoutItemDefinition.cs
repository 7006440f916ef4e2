/*
 * Exposes one named property of an object through reflection, so callers can read and write it as
 * a typed value or as a string. The Changed flag records whether a write actually altered the
 * property.
 */
#region

using System;

#endregion

namespace Jalnora.SELDAZO.Packages.Common
{
	public abstract class LayoutItemDefinition
	{
		public string Name { get; protected set; }
		public bool Changed { get; set; }
		public object Obj { get; protected set; }
		public abstract string ValueAsString { get; set; }
	}

	public partial class LayoutItemDefinition<T> : LayoutItemDefinition
	{
		T m_value;
		System.Reflection.PropertyInfo property;

		public LayoutItemDefinition(string name, object obj, string propertyName) : this(name, obj.GetType(), propertyName)
		{ Obj = obj; }

		public override string ValueAsString
		{
			get
			{
				T curValue = Value;
				if (curValue == null)
					return null;
				return curValue.ToString();
			}
			// The string is converted to T first and then goes through the Value setter, so change
			// tracking applies to string writes too.
			set { Value = LanviRa.Utils.Property<T>.ConvertTo(value); }
		}


		public T Value
		{
			get
			{
				// Each read fetches the live property value, so m_value only caches the most
				// recent read or write.
				m_value = (T)property.GetValue(Obj, null);
				return m_value;
			}

			set
			{
				T curValue = Value;
				if (curValue == null && value == null)
					return;

				// Null replacing a value, or a value replacing null, counts as a change.
				if (value == null || curValue == null || !curValue.Equals(value))
				{
					// Changed is set here but never cleared by this class, and equal writes leave
					// the property untouched.
					Changed = true;
					m_value = value;
					property.SetValue(Obj, value, null);
				}
			}
		}
	}
}
