/*
 * Undoable operation that sets one named attribute on a node and keeps both the value to apply and
 * the value to restore. Execute and Unexecute both write through the node's Attributes indexer.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
    class ChangeAttributeValueCommand : IFormDesignerOperation
    {
        readonly string _AttrName;
        readonly BaseDesignerNode _Node;
        readonly object _NewValue;
        readonly object _OldValue;

        internal ChangeAttributeValueCommand(BaseDesignerNode node, string  attrName, object oldValue, object newValue)
        {
            _Node = node;
            _AttrName = attrName;
            _OldValue = oldValue;
            _NewValue = newValue;
        }

        public void Execute()
        {
            _Node.Attributes[_AttrName] = _NewValue;
        }

        public BaseDesignerNode GetChangeRoot()
        {
            return _Node;
        }

        public void Unexecute()
        {
            // Restores the value captured at construction, not one read from the node, so the
            // caller must pass the real prior value.
            _Node.Attributes[_AttrName] = _OldValue;
        }
    }
}
