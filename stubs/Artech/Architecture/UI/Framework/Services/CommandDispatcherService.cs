// Stand-in for the host IDE SDK: the command dispatcher; it runs the command in the first command target of the
// packages that handles it, as the host runs a command named on its command line.
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Framework.Commands;

namespace Artech.Architecture.UI.Framework.Services
{
    public class CommandDispatcherService : ICommandDispatcherService
    {
        public bool Dispatch(CommandKey cmdKey) => AbstractPackageUI.Exec(cmdKey, new CommandData(), null);
    }
}
