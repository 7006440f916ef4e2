// Stand-in for the host IDE SDK: the control info of a Work With Devices layout data item (the control type and its properties).
namespace Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes
{
    public class ControlInfo
    {
    }
}
