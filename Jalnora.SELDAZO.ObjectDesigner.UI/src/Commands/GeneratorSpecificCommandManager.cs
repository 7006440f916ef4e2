using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Commands
{
	/// <summary>
	/// Node commands the generators' UI entry points register, kept per generator id and node
	/// name in the order they are added.
	/// </summary>
	public static class GeneratorSpecificCommandManager
	{
		private static readonly Dictionary<(Guid, string), List<IBaseDesignerNodeCommand>> m_Commands = new Dictionary<(Guid, string), List<IBaseDesignerNodeCommand>>();

		public static void AddCommand(Guid generatorId, string nodeName, IBaseDesignerNodeCommand command)
		{
			if (!m_Commands.TryGetValue((generatorId, nodeName), out List<IBaseDesignerNodeCommand> commands))
			{
				commands = new List<IBaseDesignerNodeCommand>();
				m_Commands.Add((generatorId, nodeName), commands);
			}
			commands.Add(command);
		}

		/// <summary>
		/// The commands registered for the node name under the generator id, in the order they were added.
		/// </summary>
		public static IEnumerable<IBaseDesignerNodeCommand> GetCommands(Guid generatorId, string nodeName)
		{
			return m_Commands.TryGetValue((generatorId, nodeName), out List<IBaseDesignerNodeCommand> commands) ? commands : new List<IBaseDesignerNodeCommand>();
		}
	}
}
