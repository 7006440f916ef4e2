// Stand-in for the host IDE SDK: an object that runs commands and reports their state.
namespace Artech.Common.Framework.Commands
{
    public interface ICommandTarget
    {
        /// <summary>Runs the command; false when the target does not handle it.</summary>
        bool Exec(CommandKey cmdKey, CommandData commandData);

        /// <summary>Sets the status of the command; false when the target does not handle it.</summary>
        bool QueryState(CommandKey cmdKey, CommandData commandData, ref CommandStatus status);
    }
}
