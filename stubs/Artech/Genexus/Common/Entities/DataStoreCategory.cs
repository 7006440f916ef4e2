// Stand-in for the host IDE SDK: the category (logical name) of a data store.
namespace Artech.Genexus.Common.Entities
{
    public class DataStoreCategory
    {
        public DataStoreCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
