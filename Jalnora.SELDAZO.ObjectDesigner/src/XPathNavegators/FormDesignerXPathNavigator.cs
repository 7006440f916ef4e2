/*
 * Lets XPath queries run over a designer node tree and map their results back to designer nodes.
 * The root node appears as the XPath Root, every other node as an Element, and each node's
 * property definitions appear as attributes addressed by index. Position is held in three fields:
 * the current node, its node type, and the attribute index, which is -1 off attributes.
 * MoveNavigator sets all three together. Namespaces and ids are not supported. SelectElements and
 * SelectSingleElement run an expression and hand back the matched nodes.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.XPathNavegators
{
    internal class FormDesignerXPathNavigator : XPathNavigator
    {
        /// <summary>
        /// The root of the tree being navigated, compared in IsSamePosition so positions in
        /// different trees never match.
        /// </summary>
        private readonly BaseDesignerRootNode _RootNode;
        private XPathNodeType _NodeType;
        /// <summary>
        /// Index into the current node's property definitions; meaningful only while the node type
        /// is Attribute.
        /// </summary>
        private int _CurrentAttributeIndex = -1;
        private BaseDesignerNode _CurrentNode;
        private XmlNameTable _NameTable;

        internal FormDesignerXPathNavigator(BaseDesignerRootNode rootNode)
        {
            _RootNode = rootNode;
            _NameTable = new NameTable();
            MoveNavigator(rootNode);
        }

        internal FormDesignerXPathNavigator(BaseDesignerNode baseDesignerNode)
        {
            // A navigator built from an inner node still records the part's root, so it compares
            // correctly with ones built from the root.
            _RootNode = baseDesignerNode.FormDesignerPart.RootElement;
            _NameTable = new NameTable();
            MoveNavigator(baseDesignerNode);
        }

        #region [ Methods ]

        #region [ Public ]

        #region [ Override ]

        public override string BaseURI
        {
            get { return string.Empty; }
        }

        public override XPathNavigator Clone()
        {
            // The copy is built on the current node and then takes over this navigator's type,
            // attribute index and name table through MoveTo.
            FormDesignerXPathNavigator retVal = new FormDesignerXPathNavigator(_CurrentNode);
            retVal.MoveTo(this);
            return retVal;
        }

        public override bool IsEmptyElement
        {
            get
            {
                // An element without child nodes is reported empty even when it has attributes.
                return !HasChildren;
            }
        }

        public override bool IsSamePosition(XPathNavigator other)
        {
            if (!(other is FormDesignerXPathNavigator))
            {
                return false;
            }
            FormDesignerXPathNavigator otherNavigator = (FormDesignerXPathNavigator)other;

            // Positions match only for the same tree, node type and node; attributes also need the
            // same index.
            if (_RootNode != otherNavigator._RootNode
               || _NodeType != otherNavigator._NodeType
               || _CurrentNode != otherNavigator._CurrentNode)
            {
                return false;
            }

            if (_NodeType == XPathNodeType.Attribute)
            {
                return _CurrentAttributeIndex == otherNavigator._CurrentAttributeIndex;
            }

            return true;
        }

        public override string LocalName
        {
            get { return Name; }
        }

        public override bool MoveTo(XPathNavigator other)
        {
            var mv = other as FormDesignerXPathNavigator;
            if (mv != null)
            {
                // The root reference is not copied, so a target from another tree keeps its own
                // root.
                _NodeType = mv._NodeType;
                _CurrentNode = mv._CurrentNode;
                _CurrentAttributeIndex = mv._CurrentAttributeIndex;
                _NameTable = mv._NameTable;
                return true;
            }
            return false;
        }


        public override bool MoveToFirstAttribute()
        {
            // Attributes are reached from the root or an element, and only when the node defines
            // at least one property.
            if ((_NodeType == XPathNodeType.Root || _NodeType == XPathNodeType.Element) 
               && _CurrentNode.Attributes.PropDefinitionCollection.Count > 0)
            {
                _CurrentAttributeIndex = 0;
                _NodeType = XPathNodeType.Attribute;
                return true;
            }

            return false;
        }

        public override bool MoveToFirstChild()
        {
            // Children are reached only from the root or an element, never from an attribute; the
            // move resets the attribute index.
            if ((_NodeType == XPathNodeType.Element || _NodeType == XPathNodeType.Root) && _CurrentNode.Children.Count > 0)
            {
                _CurrentNode = _CurrentNode.Children[0];
                _NodeType = XPathNodeType.Element;
                _CurrentAttributeIndex = -1;
                return true;
            }

            return false;

        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        public override bool MoveToId(string id)
        {
            return false;
        }

        /// <summary>
        /// Move to next sibling, only when the current node has a parent.
        /// </summary>
        /// <returns>Boolean indicating if navigator was moved to next node.</returns>
        public override bool MoveToNext()
        {
            if (NodeType == XPathNodeType.Element && _CurrentNode.Parent != null)
            {
                // The sibling is found by locating this node in its parent's child list; on the
                // last child the navigator stays put.
                int currentIndex = _CurrentNode.Parent.Children.IndexOf(_CurrentNode);
                if (_CurrentNode.Parent.Children.Count > currentIndex + 1)
                {
                    MoveNavigator(_CurrentNode.Parent.Children[currentIndex + 1]);
                    return true;
                }
            }
            return false;
        }

        public override bool MoveToNextAttribute()
        {
            if (_NodeType != XPathNodeType.Attribute)
            {
                return false;
            }

            // Steps through attributes one at a time and stops at the last one, leaving the
            // position unchanged.
            if (_CurrentAttributeIndex + 1 < _CurrentNode.Attributes.Count)
            {
                _CurrentAttributeIndex++;
                return true;
            }
            return false;
        }

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        public override bool MoveToParent()
        {
            if (_NodeType == XPathNodeType.Root)
            {
                return false;
            }
            else if (_NodeType == XPathNodeType.Element)
            {
                // The parent may be the root node, in which case MoveNavigator switches the node
                // type to Root. From an attribute this goes back to the owning element.
                MoveNavigator(_CurrentNode.Parent);
                return true;
            }
            else if (_NodeType == XPathNodeType.Attribute)
            {
                // Leaving an attribute returns to its owning node, with the type set back to Root
                // or Element by MoveNavigator.
                MoveNavigator(_CurrentNode);
                return true;
            }

            return false;
        }


        public override bool MoveToPrevious()
        {
            if (_NodeType != XPathNodeType.Element)
            {
                return false;
            }

            // The node's Index gives its place among its siblings; index 0 has no previous sibling
            // and returns false.
            if (_CurrentNode.Index - 1 >= 0)
            {
                MoveNavigator(_CurrentNode.Parent.Children[_CurrentNode.Index - 1]);
                return true;
            }

            return false;
        }

        public override string Name
        {
            get 
            {
                switch (_NodeType)
                {
                    case XPathNodeType.Element:
                        return _CurrentNode.Name;


                    case XPathNodeType.Attribute:
                        // An attribute index past the end of the definitions yields an empty name,
                        // as do the root and any other node type.
                        if (_CurrentNode.Attributes.PropDefinitionCollection.Count > _CurrentAttributeIndex)
                        {
                            return _CurrentNode.Attributes.PropDefinitionCollection[_CurrentAttributeIndex].Name;
                        }
                        break;
                }
                return string.Empty; 
            }
        }

        public override XmlNameTable NameTable
        {
            get { return _NameTable; }
        }

        public override string NamespaceURI
        {
            get { return string.Empty; }
        }

        public override XPathNodeType NodeType
        {
            get { return _NodeType; }
        }

        public override string Prefix
        {
            get { return string.Empty; }
        }

        public override string Value
        {
            get 
            {
                switch (_NodeType)
                {
                    case XPathNodeType.Element:
                        return CurrentElement.Name;


                    case XPathNodeType.Attribute:
                        if (_CurrentAttributeIndex < _CurrentNode.Attributes.Count)
                        {
                            string propertyId = _CurrentNode.Attributes.PropDefinitionCollection[_CurrentAttributeIndex].Name;
                            // A null stored value falls back to the bag's own string form; any
                            // other value is converted to text through the KMString conversion.
                            object value = _CurrentNode.Attributes.GetPropertyValue(propertyId);
                            if (value == null)
                            {
                                return _CurrentNode.Attributes.GetPropertyValueString(propertyId);
                            }
                            return _CurrentNode.Attributes.ConvertPropertyValueToString<Artech.Common.Properties.KMString>(propertyId, value);
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion

        #region [ Internal ]

        internal BaseDesignerNode CurrentElement
        {
            get { return _CurrentNode; }
        }

        #endregion

        #region [ Private ]

        private void MoveNavigator(BaseDesignerNode destination)
        {
            // A root node becomes Root and anything else Element, so moving to the parent of a
            // top-level child lands on Root.
            _NodeType = destination is BaseDesignerRootNode? XPathNodeType.Root : XPathNodeType.Element;
            _CurrentNode = destination;
            _CurrentAttributeIndex = -1;
        }
        #endregion

        #endregion

        #region [ Static internal methods ]

        static internal Artech.Common.Collections.IBaseCollection<BaseDesignerNode> SelectElements(IXPathNavigable xPathNavigable, string xpath)
        {
            if (xpath == null)
            {
                throw new ArgumentNullException("xpath");
            }
            // The node set from the XPath query is wrapped in a BaseDesignerNodeCollection; a null
            // expression throws before any navigator is created.
            return (new BaseDesignerNodeCollection(xPathNavigable.CreateNavigator().Select(xpath)));
        }

        static internal BaseDesignerNode SelectSingleElement(IXPathNavigable xPathNavigable, string xpath)
        {
            if (xpath == null)
            {
                throw new ArgumentNullException("xpath");
            }
            // A missing match, or a navigable that produces another navigator type, gives null
            // instead of a node.
            FormDesignerXPathNavigator navigator = xPathNavigable.CreateNavigator().SelectSingleNode(xpath) as FormDesignerXPathNavigator;

            return navigator != null ? navigator.CurrentElement : null;
        }

        #endregion

        #endregion
    }
}
