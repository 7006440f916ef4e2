/*
 * Immutable details of a node being moved to another parent: the node, its new parent and its old
 * parent, set once by an internal constructor.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region OnParentChangeArgs

	public class OnParentChangeArgs
	{
		private readonly BaseDesignerNode _OldParentNode;
		private readonly BaseDesignerNode _NewParentNode;
		private readonly BaseDesignerNode _Node;

		/// <summary>
		/// The new parent comes before the old one, so swapping these arguments would report the
		/// move backwards.
		/// </summary>
		internal OnParentChangeArgs(BaseDesignerNode node, BaseDesignerNode newParentNode, BaseDesignerNode oldParentNode)
		{
			_Node = node;
			_NewParentNode = newParentNode;
			_OldParentNode = oldParentNode;
		}

		public BaseDesignerNode Node { get { return _Node; } }

		public BaseDesignerNode NewParentNode { get { return _NewParentNode; } }

		public BaseDesignerNode OldParentNode { get { return _OldParentNode; } }
	}
	#endregion //OnParentChangeArgs
}
