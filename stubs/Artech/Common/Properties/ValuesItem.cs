// Stand-in for the host IDE SDK: one value offered by a property's list of values, with its shown name.
namespace Artech.Common.Properties
{
    public class ValuesItem
    {
        public ValuesItem(object value, string name)
        {
            Value = value;
            Name = name;
        }

        public object Value { get; set; }
        public string Name { get; set; }
        public string Description => Name;

        public override string ToString() => Name;
    }
}
