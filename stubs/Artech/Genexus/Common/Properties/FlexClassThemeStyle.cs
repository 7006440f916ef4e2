// Stand-in for the host IDE SDK: property values of flex theme classes (how items align).
namespace Artech.Genexus.Common.Properties
{
    public static class FlexClassThemeStyle
    {
        public enum AlignItems_Enum
        {
            Start,
            Center,
            Middle,
        }
    }
}
