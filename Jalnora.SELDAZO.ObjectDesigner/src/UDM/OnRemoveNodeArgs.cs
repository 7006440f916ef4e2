using System;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region OnRemoveNodeArgs

	/// <summary>
	/// Carries a removed node, its former parent, and the index it held, so handlers can work out
	/// the position it was taken from.
	/// </summary>
	public class OnRemoveNodeArgs
	{
		#region fields
		/// <summary>
		/// el padre del nodo borrado
		/// </summary>
		private readonly BaseDesignerNode _parentNode;
		
		/// <summary>
		/// nodo a borrar
		/// </summary>
		private readonly BaseDesignerNode _deletedNode;
		
		/// <summary>
		/// indice en la coleccion del padre que ocupaba el nodo
		/// </summary>
		private readonly int _childIndex; 
		#endregion //fields

		internal OnRemoveNodeArgs(int childIndex, BaseDesignerNode deletedNode, BaseDesignerNode parentNode)
		{
			_childIndex = childIndex;
			_deletedNode = deletedNode;
			_parentNode = parentNode;
		}

		public BaseDesignerNode ParentNode
		{
			get { return _parentNode; }
		}

		public Int32 Index
		{
			get { return _childIndex; }
		}

		public BaseDesignerNode DeletedNode
		{
			get { return _deletedNode; }
		}
	}
	#endregion OnRemoveNodeArgs
}
