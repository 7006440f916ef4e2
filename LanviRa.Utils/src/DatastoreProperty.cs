/*
 * Property whose Value reads and writes through the properties of Context.DefaultDataStore instead
 * of a property bag passed by the caller.
 */
namespace LanviRa.Utils
{
	public class DatastoreProperty<PropType> : Property<PropType>
	{
		public DatastoreProperty(string Name, string DisplayName)
			: base(Name, DisplayName)
		{
		}

		public PropType Value
		{
			get
			{
				return (GetValue(Context.DefaultDataStore.Properties));
			}
			set
			{
				SetValue(Context.DefaultDataStore.Properties, value);
			}
		}
	}
}
