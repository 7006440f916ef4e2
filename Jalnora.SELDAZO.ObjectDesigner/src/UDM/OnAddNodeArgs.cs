/*
 * Immutable details of a node insertion: the parent node, the new node and its child index, all
 * set once by an internal constructor.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
public class OnAddNodeArgs
	{
		#region fields
		
		private readonly BaseDesignerNode _parentNode;
		private readonly BaseDesignerNode _newNode;
		private readonly int _childIndex;
		
		#endregion //fields

		/// <summary>
		/// The arguments come in the order index, new node, parent, which is not the order of the
		/// properties.
		/// </summary>
		internal OnAddNodeArgs(int childIndex, BaseDesignerNode newNode, BaseDesignerNode parentNode)
		{
			_childIndex = childIndex;
			_newNode = newNode;
			_parentNode = parentNode;
		}

		public BaseDesignerNode ParentNode
		{
			get { return _parentNode; }
		}

		public int Index
		{
			get { return _childIndex; }
		}

		public BaseDesignerNode NewNode
		{
			get { return _newNode; }
		}
	}
}
