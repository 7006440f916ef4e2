/*
 * Undoable operation that appends one child node to a parent. Execute adds the child through
 * AddNewChild, and Unexecute takes it back out through RemoveChild. The parent is reported as the
 * node the change is anchored to. IsSafeToExecute lets a caller first ask the parent whether it
 * accepts the child's runtime type.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
    class AddNodeCommand : IFormDesignerOperation
    {
        readonly BaseDesignerNode _Child;
        readonly BaseDesignerNode _Parent;

        public AddNodeCommand(BaseDesignerNode parent, BaseDesignerNode child)
        {
            _Parent = parent;
            _Child = child;
        }

        public void Execute()
        {
            _Parent.AddNewChild(_Child);
        }

        public BaseDesignerNode GetChangeRoot()
        {
            return _Parent;
        }

        /// <summary>
        /// Not part of IFormDesignerOperation, so a caller must hold the concrete command type to
        /// reach this check.
        /// </summary>
        public bool IsSafeToExecute()
        {
            if (!_Parent.SupportChildType(_Child.GetType()))
                return false;

            return true;
        }

        public override string ToString()
        {
            return String.Format("OperationAddElement, child: {0}, parent: {1}, parentPath: ", _Child, _Parent);
        }

        public void Unexecute()
        {
            _Parent.RemoveChild(_Child);
        }

        public BaseDesignerNode Child => _Child;
        public BaseDesignerNode Parent => _Parent;
    }
}
