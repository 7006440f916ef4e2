// Stand-in for the host IDE SDK: where an index comes from (defined regularly, or present in the database).
namespace Artech.Genexus.Common
{
    public enum IndexSource
    {
        Regular,
        DataBase,
        Defined,
        UserDefined,
    }
}
