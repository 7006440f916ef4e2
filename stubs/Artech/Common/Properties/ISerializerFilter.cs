// Stand-in for the host IDE SDK: chooses which properties are written out.
namespace Artech.Common.Properties
{
    public interface ISerializerFilter
    {
        bool Include(string propertyName);
    }
}
