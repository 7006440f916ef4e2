/*
 * Immutable details of a node's move within its siblings: the node, its new index and its old
 * index.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region OnIndexChangeArgs

	public class OnIndexChangeArgs
	{
		private readonly BaseDesignerNode _node;
		private readonly int _newIndex;
		private readonly int _oldIndex;

		/// <summary>
		/// The new index comes before the old one, so swapping these arguments would reverse the
		/// reported move.
		/// </summary>
		internal OnIndexChangeArgs(BaseDesignerNode node, int newIndex, int oldIndex)
		{
			_node = node;
			_newIndex = newIndex;
			_oldIndex = oldIndex;
		}

		public BaseDesignerNode Node
		{
			get { return _node; }
		}

		public Int32 NewIndex
		{
			get { return _newIndex; }
		}

		public Int32 OldIndex
		{
			get { return _oldIndex; }
		}
	}
	#endregion //OnIndexChangeArgs
}
