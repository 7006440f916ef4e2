/*
 * Undoable operation that detaches a child from its parent. On undo it puts the child back through
 * InsertNode at the position recorded when the command was built. It also exposes the child, the
 * parent, the child's Path as Location, and a fixed Mode.Remove.
 */
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
    class RemoveNodeCommand : IFormDesignerOperation
    {
        readonly BaseDesignerNode m_Child;
        readonly BaseDesignerNode m_Parent;
        readonly int m_Position;

        /// <summary>
        /// The position should be the child's index before removal, because Unexecute reinserts the
        /// child there.
        /// </summary>
        internal RemoveNodeCommand(BaseDesignerNode parent, BaseDesignerNode child, int position)
        {
            m_Parent = parent;
            m_Child = child;
            m_Position = position;
        }

        public void Execute()
        {
            m_Parent.RemoveChild(m_Child);
        }

        public BaseDesignerNode GetChangeRoot()
        {
            return m_Parent;
        }

        public bool IsSafeToExecute()
        {
            return true;
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public void Unexecute()
        {
            m_Parent.InsertNode(m_Child, m_Position);
        }

        public BaseDesignerNode Child => m_Child;
        public string Location => m_Child.Path;
        public Mode Mode => Mode.Remove;
        public BaseDesignerNode Parent => m_Parent; 
    }
}
