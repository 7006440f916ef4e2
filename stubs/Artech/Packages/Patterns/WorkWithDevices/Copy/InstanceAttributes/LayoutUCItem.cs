// Stand-in for the host IDE SDK: the attribute names of a user control item ("ucw") of a layout.
namespace Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes
{
    public static class LayoutUCItem
    {
        public const string ControlName = "ControlName";
    }
}
