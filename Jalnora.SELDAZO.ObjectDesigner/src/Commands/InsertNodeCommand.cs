/*
 * Undoable operation that places a child at a given index under a parent through InsertNode. It is
 * undone by RemoveChild, which takes no index. Unlike the append command it records a position,
 * and it has no IsSafeToExecute check.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
    class InsertNodeCommand : IFormDesignerOperation
    {
        readonly BaseDesignerNode _Parent;

        readonly BaseDesignerNode _Child;

        readonly int _Position;

        public InsertNodeCommand(BaseDesignerNode parent, BaseDesignerNode child, int position)
        {
            _Parent = parent;
            _Child = child;
            _Position = position;
        }

        public void Execute()
        {
            _Parent.InsertNode(_Child, _Position);
        }

        public BaseDesignerNode GetChangeRoot()
        {
            return _Parent;
        }

        public override string ToString()
        {
            return string.Format("FormatOperationInsertElement({0}, {1}, {2})", _Child, _Parent, _Position);
        }

        public void Unexecute()
        {
            _Parent.RemoveChild(_Child);
        }

    }
}
