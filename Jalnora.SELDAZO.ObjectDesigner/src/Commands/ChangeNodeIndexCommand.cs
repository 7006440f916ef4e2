/*
 * Undoable operation that moves a child to another index among its siblings and records both the
 * old and the new position. The child itself carries out the move through MoveToIndex. The parent
 * is kept only as the change root and for the ToString text.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
    class ChangeNodeIndexCommand : IFormDesignerOperation
    {
        readonly BaseDesignerNode m_Child;
        readonly int m_NewPosition;
        readonly int m_OldPosition;
        readonly BaseDesignerNode m_Parent;

        internal ChangeNodeIndexCommand(BaseDesignerNode parent, BaseDesignerNode child, int oldPosition, int newPosition)
        {
            m_Parent = parent;
            m_Child = child;
            m_OldPosition = oldPosition;
            m_NewPosition = newPosition;
        }

        public void Execute()
        {
            m_Child.MoveToIndex(m_NewPosition);
        }

        public BaseDesignerNode GetChangeRoot()
        {
            return m_Parent;
        }

        public override string ToString()
        {
            return string.Format("OperationMoveElement({0}, {1}, {2}, {3})", new object[] { m_Child, m_Parent, m_OldPosition, m_NewPosition });
        }

        public void Unexecute()
        {
            // Moves back to the index given at construction rather than to one read from the node
            // at undo time.
            m_Child.MoveToIndex(m_OldPosition);
        }
    }
}
