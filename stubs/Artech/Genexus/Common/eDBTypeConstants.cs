// Stand-in for the host IDE SDK: groups of data types.
namespace Artech.Genexus.Common
{
    public static class eDBTypeConstants
    {
        public static bool IsString(eDBType type) =>
            type == eDBType.CHARACTER || type == eDBType.VARCHAR || type == eDBType.LONGVARCHAR;
    }
}
