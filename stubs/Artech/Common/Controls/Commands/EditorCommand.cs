// Stand-in for the host IDE SDK: an undoable change made in an editor.
using System.Collections.Generic;

namespace Artech.Common.Controls.Commands
{
    public abstract class EditorCommand<TEditor, TItem>
    {
        public abstract bool Do(TEditor editor);

        public abstract bool Undo(TEditor editor);

        /// <summary>The items the change touches.</summary>
        public abstract IList<TItem> ItemsAffected();
    }
}
