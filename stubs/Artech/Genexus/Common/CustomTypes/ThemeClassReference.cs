// Stand-in for the host IDE SDK: the base of values that name a theme class.
namespace Artech.Genexus.Common.CustomTypes
{
    public class ThemeClassReference
    {
    }
}
