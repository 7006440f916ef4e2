// Stand-in for the host IDE SDK: the undo / redo history of an editor's commands.
using System.Collections.Generic;

namespace Artech.Common.Controls.Commands
{
    public class EditorCommandManager<TEditor, TItem, TCommand, TMacroCommand>
        where TCommand : EditorCommand<TEditor, TItem>
        where TMacroCommand : EditorMacroCommand<TEditor, TItem>, new()
    {
        private readonly TEditor m_editor;
        private readonly Stack<EditorCommand<TEditor, TItem>> m_undo = new Stack<EditorCommand<TEditor, TItem>>();
        private readonly Stack<EditorCommand<TEditor, TItem>> m_redo = new Stack<EditorCommand<TEditor, TItem>>();

        public EditorCommandManager(TEditor editor)
        {
            m_editor = editor;
        }

        /// <summary>The macro being recorded (null when none is).</summary>
        protected TMacroCommand CurrentMacroCommand { get; private set; }

        /// <summary>True while a command is undone or redone.</summary>
        protected bool UndoingOrRedoing { get; private set; }

        public bool CanUndo => m_undo.Count > 0;

        public bool CanRedo => m_redo.Count > 0;

        /// <summary>Records a command already done (into the macro being recorded, if any); the redo history is dropped.</summary>
        public void AddCommand(TCommand command)
        {
            if (CurrentMacroCommand != null)
                CurrentMacroCommand.Add(command);
            else
                m_undo.Push(command);
            m_redo.Clear();
        }

        /// <summary>Commands added until EndMacroCommand are recorded as one.</summary>
        public void BeginMacroCommand() => CurrentMacroCommand = new TMacroCommand();

        public void EndMacroCommand()
        {
            TMacroCommand macro = CurrentMacroCommand;
            CurrentMacroCommand = null;
            if (macro != null && macro.Count > 0)
                m_undo.Push(macro);
        }

        public void Clear()
        {
            m_undo.Clear();
            m_redo.Clear();
            CurrentMacroCommand = null;
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            EditorCommand<TEditor, TItem> command = m_undo.Pop();
            UndoingOrRedoing = true;
            try { command.Undo(m_editor); }
            finally { UndoingOrRedoing = false; }
            m_redo.Push(command);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            EditorCommand<TEditor, TItem> command = m_redo.Pop();
            UndoingOrRedoing = true;
            try { command.Do(m_editor); }
            finally { UndoingOrRedoing = false; }
            m_undo.Push(command);
        }
    }
}
