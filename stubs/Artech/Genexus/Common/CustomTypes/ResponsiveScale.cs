// Stand-in for the host IDE SDK: the screen scales of responsive sizes (None is the entry for every scale).
namespace Artech.Genexus.Common.CustomTypes
{
    public enum ResponsiveScale
    {
        None,
        xs,
        sm,
        md,
        lg,
        ExtraLarge,
        Tablet
    }
}
