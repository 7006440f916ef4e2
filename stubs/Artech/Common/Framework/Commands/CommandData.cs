// Stand-in for the host IDE SDK: the data a command is run or queried with (its context and parameters).
namespace Artech.Common.Framework.Commands
{
    public class CommandData
    {
        public enum CmdContextType
        {
            None,
            List
        }

        public CommandData(params object[] parameters) : this(null, CmdContextType.None, parameters) { }

        public CommandData(object context, CmdContextType contextType, params object[] parameters)
        {
            Context = context;
            ContextType = contextType;
            Parameters = parameters ?? new object[0];
        }

        public object Context { get; }
        public CmdContextType ContextType { get; }
        public object[] Parameters { get; }
    }
}
