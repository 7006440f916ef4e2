// Stand-in for the host IDE SDK: several editor commands done and undone as one.
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Controls.Commands
{
    public class EditorMacroCommand<TEditor, TItem> : EditorCommand<TEditor, TItem>
    {
        private readonly List<EditorCommand<TEditor, TItem>> m_commands = new List<EditorCommand<TEditor, TItem>>();

        public void Add(EditorCommand<TEditor, TItem> command) => m_commands.Add(command);

        public int Count => m_commands.Count;

        public override bool Do(TEditor editor)
        {
            foreach (EditorCommand<TEditor, TItem> command in m_commands)
                command.Do(editor);
            return true;
        }

        /// <summary>Undoes the commands in reverse order.</summary>
        public override bool Undo(TEditor editor)
        {
            for (int i = m_commands.Count - 1; i >= 0; i--)
                m_commands[i].Undo(editor);
            return true;
        }

        public override IList<TItem> ItemsAffected() => m_commands.SelectMany(c => c.ItemsAffected()).ToList();
    }
}
