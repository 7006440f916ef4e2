// Stand-in for the host IDE SDK: a command target that hands each command to the handlers added for its key.
using System.Collections.Generic;

namespace Artech.Common.Framework.Commands
{
    public class CommandDelegator : ICommandTarget
    {
        public delegate bool ExecHandler(CommandData commandData);

        public delegate bool QueryHandler(CommandData commandData, ref CommandStatus status);

        private readonly Dictionary<CommandKey, KeyValuePair<ExecHandler, QueryHandler>> m_handlers = new Dictionary<CommandKey, KeyValuePair<ExecHandler, QueryHandler>>();

        public void AddCommand(CommandKey cmdKey, ExecHandler exec) => AddCommand(cmdKey, exec, null);

        public void AddCommand(CommandKey cmdKey, ExecHandler exec, QueryHandler query) => m_handlers[cmdKey] = new KeyValuePair<ExecHandler, QueryHandler>(exec, query);

        public bool Exec(CommandKey cmdKey, CommandData commandData) =>
            cmdKey != null && m_handlers.TryGetValue(cmdKey, out var handlers) && handlers.Key != null && handlers.Key(commandData);

        /// <summary>A command added without a query handler is enabled.</summary>
        public bool QueryState(CommandKey cmdKey, CommandData commandData, ref CommandStatus status)
        {
            if (cmdKey == null || !m_handlers.TryGetValue(cmdKey, out var handlers))
                return false;
            if (handlers.Value == null)
            {
                status.Enable(true);
                return true;
            }
            return handlers.Value(commandData, ref status);
        }

        /// <summary>Drops every handler.</summary>
        public void Release() => m_handlers.Clear();
    }
}
