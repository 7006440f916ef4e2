// Stand-in for the host IDE SDK: property values of the items of a structured data type (SDT).
namespace Artech.Genexus.Common.Properties
{
    public static class SDTITEM
    {
        public enum RadioDirection_Enum
        {
            Column,
        }
    }
}
