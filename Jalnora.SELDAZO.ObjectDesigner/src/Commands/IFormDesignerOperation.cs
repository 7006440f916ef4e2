using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
    /// <summary>
    /// An undoable designer change. Unexecute must exactly reverse Execute.
    /// </summary>
    public interface IFormDesignerOperation
    {
        /// <summary>
        /// Executes the specific change.
        /// </summary>
        void Execute();
        /// <summary>
        /// Gets the node to which the command is anchored.
        /// </summary>
        /// <returns>A node.</returns>
        BaseDesignerNode GetChangeRoot();
        /// <summary>
        /// Perform the inverse action of Execute, doesn't mean to redo but to undo 
        /// the action.
        /// </summary>
        void Unexecute();
    }
}
