using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region BaseDesignerNodeCollection

	public class BaseDesignerNodeCollection : BaseCollection<BaseDesignerNode>
	{
		public BaseDesignerNodeCollection()
		{ }

		public BaseDesignerNodeCollection(IEnumerable<BaseDesignerNode> collection)
			:
			base(collection)
		{
		}

		internal BaseDesignerNodeCollection(XPathNodeIterator nodeIterator)
		{
			foreach (FormDesignerXPathNavigator navigator in nodeIterator)
			{
				Add(navigator.CurrentElement);
			}
		}

		/// <summary>
		/// An empty collection counts as all the same type.
		/// </summary>
		public bool AreSameType()
		{
			Type compare = null;
			foreach (BaseDesignerNode node in this)
			{
				if (compare == null)
				{
					compare = node.GetType();
					continue;
				}

				if (compare != node.GetType())
					return false;
			}
			return true;
		}

		/// <summary>
		/// An empty collection counts as siblings; a top node with a null Parent only matches other
		/// nodes whose Parent is null.
		/// </summary>
		public bool AreSiblings()
		{
			BaseDesignerNode parent = null;
			foreach (BaseDesignerNode node in this)
			{
				if (parent == null)
				{
					parent = node.Parent;
					continue;
				}

				if (parent != node.Parent)
					return false;
			}
			return true;
		}

		/// <summary>
		/// This method can be called to build a collection from an XML.
		/// This method clears the current collection and adds the nodes decoded from the XML.
		/// </summary>
		/// <param name="collectionElement">The xml element containning the serialization of the collection nodes.</param>
		/// <param name="candidateParent">The candidate parent that will be used when instantianting the nodes.</param>
		public bool FromXml(XmlElement collectionElement, BaseDesignerNode candidateParent, FormDesignerPart.SerializationFormat format)
		{
			Clear();
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
			// Every name already in the part is seeded as taken, so pasted or imported nodes get
			// fresh internal names.
			List<String> disregardNames = candidateParent.FormDesignerPart.GetAllInternalNames();
			List<String> namesUsedInGenerator = candidateParent.FormDesignerPart.GetAllNamesUsedInGeneraor();
		
			foreach (XmlElement nodeElement in collectionElement.SelectNodes("*"))
			{
				BaseDesignerNodeTypeInfo nodeInfo = candidateParent.FormDesignerPart.GeneratorManager.GetNodeInfo(nodeElement.Name);
				// One child type the parent cannot hold makes the whole load fail; the collection
				// is left empty, because it was cleared first and nodes are only added at the end.
				if (!candidateParent.SupportChildType(nodeInfo.Type))
				{
					return false;
				}

				// Nodes are built orphaned with the candidate parent only as context; placing them
				// in the tree is up to the caller.
				BaseDesignerNode node = candidateParent.FormDesignerPart.GeneratorManager.CreateOrphanNode(nodeInfo.Type, candidateParent);
				node.FromXml(nodeElement, format, ref disregardNames, ref namesUsedInGenerator, false);
				nodes.Add(node);
			}

			foreach (BaseDesignerNode node in nodes)
			{
				Add(node);
			}

			return true;
		}

		/// <summary>
		/// Returns the deepest node than is an ancestor of the nodes in the collection.
		/// </summary>
		/// <returns>The deepest node than is an ancestor of the nodes in the collection.</returns>
		public BaseDesignerNode GetCommonRootNode()
		{
			// An empty collection has no common root and gives null.
			if (Count <= 0)
				return null;

			BaseDesignerNode rootNode = this[0];
			foreach (BaseDesignerNode node in this)
			{
				rootNode = GetCommonRootOf(rootNode, node);
			}
			return rootNode;
		}

		private BaseDesignerNode GetCommonRootOf(BaseDesignerNode first, BaseDesignerNode second)
		{
			// Both nodes are first brought to the same depth, then both step up together until
			// they meet. For example, depths 5 and 3 give two steps up for the first node, then
			// paired steps.
			while (first.Depth > second.Depth)
				first = first.Parent;

			while (second.Depth > first.Depth)
				second = second.Parent;

			while (first != second)
			{
				// If the nodes lie in different trees both walks reach null, and the assertion
				// reports it before Parent is read from null.
				Trace.Assert(first != null && second != null, "Nodes have not common root.");
				first = first.Parent;
				second = second.Parent;
			}
			return first;
		}

		/// <summary>
		/// Creates an XmlElement containning the serialization of each node in the collection.
		/// </summary>
		/// <param name="collectionElement">collectionElement:The xml element where to serialize the nodes.</param>
		public void ToXml(XmlElement collectionElement, FormDesignerPart.SerializationFormat format)
		{
			foreach (BaseDesignerNode node in this)
			{
				XmlElement nodeElement = collectionElement.OwnerDocument.CreateElement(node.GetType().FullName);
				// Unlike the children serializer, the element is attached before the node fills
				// it.
				collectionElement.AppendChild(nodeElement);
				node.ToXml(nodeElement, format);
			}
		}
	}
	#endregion // BaseDesignerNodeCollection
}
