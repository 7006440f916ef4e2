// Stand-in for the host IDE SDK: the status a command target reports for a command.
namespace Artech.Common.Framework.Commands
{
    public class CommandStatus
    {
        public CommandStatus(CommandState state)
        {
            State = state;
        }

        public CommandState State { get; set; }

        public void Enable(bool enabled) => State = enabled ? CommandState.Enabled : CommandState.Disabled;

        /// <summary>Hides the command, or shows a hidden one (enabled).</summary>
        public void Visible(bool visible)
        {
            if (!visible)
                State = CommandState.Invisible;
            else if (State == CommandState.Invisible)
                State = CommandState.Enabled;
        }
    }
}
