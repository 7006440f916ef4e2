// Stand-in for the host IDE SDK: the IDE's command dispatcher, which runs a command by its key.
using Artech.Common.Framework.Commands;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface ICommandDispatcherService
    {
        /// <summary>Runs the command; false when no command target handles it.</summary>
        bool Dispatch(CommandKey cmdKey);
    }
}
