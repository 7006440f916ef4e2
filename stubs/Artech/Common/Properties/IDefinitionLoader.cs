// Stand-in for the host IDE SDK: what loads property definitions of a pattern's instances (a pattern's custom
// properties may hand one out; 009's hands out none).
namespace Artech.Common.Properties
{
    public interface IDefinitionLoader
    {
    }
}
