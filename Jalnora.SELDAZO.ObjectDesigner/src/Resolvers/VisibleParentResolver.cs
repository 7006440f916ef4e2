/*
 * Hides a property when the node captured at construction has a parent whose exact runtime type is
 * in the restricted list; a subclass of a listed type does not match. A node with no parent always
 * shows the property, and the bag passed in is ignored.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	public class VisibleParentResolver : IVisibleResolver
	{
		readonly Type[] _restrictedParents;
		readonly BaseDesignerNode _designerNode;

		public VisibleParentResolver(BaseDesignerNode designerNode, Type[] restrictedParents)
		{
			_designerNode = designerNode;
			_restrictedParents = restrictedParents;
		}

		public string[] GetDependencies()
		{
			return new string[] { };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return _designerNode.Parent == null || !_restrictedParents.Contains(_designerNode.Parent.GetType());
		}
	}
}
