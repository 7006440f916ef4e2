/*
 * Holds a node's children and writes them as XML child elements named after each child's runtime
 * type full name. On load, the part's GeneratorManager creates each child under the owning node
 * from its element name. The child then reads itself with the same name lists, so names stay
 * unique across the subtree.
 */
using System.Xml;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region BaseDesignerNodeChildren

	public class BaseDesignerNodeChildren : BaseCollection<BaseDesignerNode>
	{
		private readonly BaseDesignerNode _Node;

		public BaseDesignerNodeChildren(BaseDesignerNode node) { _Node = node; }

		internal BaseDesignerNode Node { get { return _Node; } }

		internal void ToXml(XmlElement parent, FormDesignerPart.SerializationFormat format)
		{
			foreach (BaseDesignerNode node in this)
			{
				XmlElement child = parent.OwnerDocument.CreateElement(node.GetType().FullName);
				node.ToXml(child, format);
				parent.AppendChild(child);
			}
		}

		internal void FromXml(XmlElement element, 
			FormDesignerPart.SerializationFormat format, 
			ref System.Collections.Generic.List<string> disregardNames, 
			ref System.Collections.Generic.List<string> namesUsedInGenerator, bool setDirty)
		{
			BaseDesignerNode newChild;
			int childIndex;

			foreach (XmlElement childNode in element.ChildNodes)
			{
				// The child index that CreateNode reports is not used here.
				newChild = (Node.FormDesignerPart.GeneratorManager as GeneratorManager).CreateNode(Node, childNode.Name, false, out childIndex, setDirty);

				newChild.FromXml(childNode, format, ref disregardNames, ref namesUsedInGenerator, setDirty);
			}
		}
	}
	#endregion //BaseDesignerNodeChildren
}
