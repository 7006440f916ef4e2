// Stand-in for the host IDE SDK: the state of a command (whether it can run, or is shown at all).
namespace Artech.Common.Framework.Commands
{
    public enum CommandState
    {
        Unknown,
        Enabled,
        Disabled,
        Invisible,
        None,
        Checked
    }
}
