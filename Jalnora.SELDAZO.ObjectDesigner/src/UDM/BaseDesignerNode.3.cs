using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Model;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.EnvironmentModel;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources.Descriptors;
using LanviRa.Resources.Model;
using LanviRa.Resources.Model.Exceptions;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils.UI;
using LanviRa.Utils;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
        
        #region static methods
        /// <summary>
        ///  get explorer node by key 
        /// </summary>
        /// <param name="key">key of the node</param>
        /// <returns></returns>
        public static BaseDesignerNode GetNodeByKey(string key)
        {
            // If the key does not parse, the return value of TryWriteAsUUID is ignored and guid
            // stays Guid.Empty, so the lookup runs with that key and the method returns null only
            // when KBObject.Get finds nothing.
            Guid guid = new Guid();
            UUIDHelper.TryWriteAsUUID(key, out guid);
            EntityKey entKey = new EntityKey(guid);
            // The object is loaded fully and connected to its source, so the explorer root is
            // built from complete data rather than a partial load.
            GetParameters param = KBHelpers.GetReferenceResolverForCurrentEnvironment().GetParameters(new KBObjectDescriptor(false));
            param.Depth = LoadType.Full;
            param.ConnectToSource = true;
            KBObject obj = KBObject.Get(entKey, param);
            // Only a found object yields a node; an unknown key gives null, never an exception
            // from this method.
            if (obj != null)
                return FormDesignerPart.GetInstance(obj).ExplorerRoot;
            return null;
        }
        #endregion static methods


        #region Constructors
        /// <summary>
        /// New nodes start visible; loading may later hide those that hold only hinted children.
        /// </summary>
        public BaseDesignerNode()
        {
            isVisible = true;
        }
        #endregion Constructors
                 
        #region Properties

        /// <summary>
        /// The part is looked up again on every read, so callers that use it in a loop repeat the
        /// lookup each time; the cast throws if the object under ParentKey is not an IEntityPart.
        /// </summary>
        public IEntityPart AssociatedPart { get { return ((IEntityPart)KBObject.Get(ParentKey)); } }
        
        /// <summary>
        /// Nodes can be visible.
        /// When creating the hierarchy all the nodes that should have childs within this Node storing
        /// a hint will be added to the childTypes list.
        /// During the loading process some nodes with visibility in false will be discared.
        /// The visibility rule: always show the node when it has at least one child without hint.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public bool IsInitialized { get; set; }

        [XmlIgnore]
        public bool HasEventsOptions
        {
            get
            {
                // Only an attribute declared on the concrete type counts, because inherit is
                // false, so a subclass of a node with events options must carry the attribute
                // itself.
                return this.GetType().GetCustomAttribute<NodeHasEventsOptionsAttribute>(false) != null;
            }
        }

        [XmlIgnore]
        public virtual ImageSource Icon
        {
            get { return FormDesignerPart.GetNodeTypeInfo(this.GetType()).GetNodeIcon(this); }
        }

        [XmlIgnore]
        public bool AlwaysInHierarchy
        {
            get
            {
                // As with HasEventsOptions, the attribute must be on the exact runtime type, since
                // inheritance is not searched.
                return this.GetType().GetCustomAttribute<AlwaysInHierarchyAttribute>(false) != null;
            }
        }
        [XmlIgnore]
        public string Hint
        {
            get
            {
                // With no HintAttribute on the type the hint is the empty string, never null.
                HintAttribute hint = (HintAttribute)Jalnora.Common.Util.AttributeUtilities.GetCustomAttribute(this.GetType(), typeof(HintAttribute), false);
                String hintText = string.Empty;

                if (hint != null)
                    hintText = hint.Hint;
                return hintText;
            }
        }

        /// <summary>
        /// Hides or show de Node depending
        /// on an IsUsed flag (configuration key)
        /// </summary>
        public bool IsUsed
        {
            get { return isUsed; }
            set { isUsed = value;
            }
        }


        [XmlIgnore]
        public IEditor Editor
        {
            get { return editor; }
            set { editor = value; }
        }

        /// <summary>
        /// Designer node could be locked if the user doesn't have write permission or if the object is checkedout
        /// or checkedin by another developer.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsLockedObject
        {
            get { return false; }
            set { }
        }

        [XmlIgnore]
        public virtual bool CanBeEdited
        {
            get { return true; }
        }

        [XmlIgnore]
        public virtual bool IsActionNode
        {
            get { return false; }
        }

        public virtual string TestSelectorName
        {
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// We need to know if this is an action node,because we want to 
        /// get events from an action node for the usercontrol header 
        /// </summary>
        public virtual bool IsValidEventContainer
        {
            get { return false; }
        }
        #endregion Properties

        #region Methods

        #region CreateAttribute
        protected XmlAttribute CreateAttribute(String name, String value)
        {
            // Each attribute is made by a throwaway XmlDocument, so it belongs to that document
            // and must be imported or cloned before being added to another.
            XmlAttribute attribute = new XmlDocument().CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        protected XmlAttribute CreateDateTimeAttribute(String name, DateTime value)
        {
            return CreateAttribute(name, Jalnora.SELDAZO.Common.SELDAZOConvert.ToDateTime(value));
        }

        protected XmlAttribute CreateEntityKeyAttribute(String name, Jalnora.Architecture.Common.Objects.EntityKey value)
        {
            return CreateAttribute(name, value.ToString());
        }
        #endregion CreateAttribute
       
        #region IXPathNavigable Members
        public XPathNavigator CreateNavigator()
        {
            // The navigator walks a fresh snapshot made by Serialize; later changes to the node do
            // not show through it.
            XmlDocument doc = new XmlDocument();
            this.Serialize(doc);
            return doc.CreateNavigator();
        }

        public virtual Boolean PerformInsertion(IBaseDesignerNode node)
        {
            return true;
        }

        #endregion


        #region OnBeforeCreateHierarchy
        /// <summary>
        /// Implements any additional there before the creation of the hierarchy. 
        /// </summary>
        public virtual void OnBeforeCreateHierarchy()
        {
        }

        #endregion OnBeforeCreateHierarchy

        #region OnAfterCreateHierarchy
        public virtual void OnAfterCreateHierarchy()
        {
        }
        #endregion OnAfterCreateHierarchy

        #region Apply
        public virtual void Apply()
        {
            if (explorerNode != null)
                explorerNode.DesignerToExplorer();
        }
        #endregion Apply

        #region Delete
        public virtual void  Delete()
        {
            // Action nodes are never detached here, so deleting one leaves both its explorer entry
            // and its place in the parent's Childs.
            switch(this.GetTypeName())
            {
                case EventsDesignerNode.ActionNodeHierarchyName:
                   //do nothing
                break;

                default:
                // The explorer entry is removed before the designer link; ExplorerNode.Parent is
                // assumed non-null whenever ExplorerNode is set.
                if(this.ExplorerNode != null)
                    this.ExplorerNode.Parent.Remove(this.ExplorerNode);
                if(this.ParentNode != null)
                    this.ParentNode.RemoveChildNode(this);
                break;
            }
        }
        #endregion Delete

        #region RemoveChildNode

        public void RemoveChildNode(IBaseDesignerNode node)
        {
            // Removing a node that is not a child is a no-op rather than an error.
            if (this.Childs.Contains(node))
                this.Childs.Remove(node);
        }

        #endregion RemoveChildNode

        #region Create Child Node
        /// <summary>
        /// Creates a new child for the current node.
        /// The new child is created at the position 0 of the Childs list.
        /// </summary>
        /// <param name="t">A Type</param>
        /// <param name="includeInnerStructures">A Value</param>
        /// <returns>Returns the created child node</returns>
        public IBaseDesignerNode CreateChildNode(Type t, Boolean includeInnerStructures)
        {
            return (CreateChildNode(t, includeInnerStructures, false));
        }

        /// <summary>
        /// Creates a new child for the current node.
        /// The new child is created at the position 0 of the Childs list.
        /// </summary>
        /// <param name="t">A Type</param>
        /// <param name="includeInnerStructures">A Value</param>
        /// <param name="isSupportChild">A Value</param>
        /// <returns>Returns the created child node</returns>
        public IBaseDesignerNode CreateChildNode(Type t, Boolean includeInnerStructures, Boolean isSupportChild)
        {
            // Children are inserted at index 0, so the newest child always comes first and Childs
            // ends up in reverse creation order.
            IBaseDesignerNode node = GeneratorManager.GetNode(t);
            node.ParentNode = this;
            node.IsSupportChild = isSupportChild;

            // Without inner structures the node is marked initialized at once, so a later
            // Initialize call skips InternalInitialize for it; with them, CreateHierarchy sets it
            // up instead and ParentKey is not copied here.
            if (!includeInnerStructures)
            {
                node.ParentKey = ParentKey;
                node.IsInitialized = true;
                Childs.Insert(0, node);
            }
            else
            {
                node.CreateHierarchy();
                Childs.Insert(0, node);
            }
            return node;
        }
        #endregion Create Child Node
        #region GetRoot

        /// <summary>
        /// In the Hierarchy there is only one node of each kind that creates a node into the tools explorer, hence the node 
        /// converter (the hierarchy walker) can easily find the Node into the Hierarchy.
        /// </summary>
        /// <returns>Returns the one corresponding to p_node it exist otherwise returns null.</returns>
        public BaseDesignerNode GetRoot()
        {
            return GetRoot(this);
        }

        /// <summary>
        /// In the Hierarchy there is only one node of each kind that creates a node into the tools explorer, hence the node 
        /// converter (the hierarchy walker) can easily find the Node into the Hierarchy.
        /// </summary>
        /// <param name="node">is the node we want to find inside the hierarchy</param>
        /// <returns>Returns the one corresponding to p_node it exist otherwise returns null.</returns>
        public BaseDesignerNode GetRoot(BaseDesignerNode node)
        {
            // Walks up by recursion until a node with no parent, so the cost grows with depth;
            // every ParentNode must be a BaseDesignerNode or the cast throws.
            if (node.ParentNode == null)
                return node;
            else
                return GetRoot((BaseDesignerNode)node.ParentNode);
        }

        #endregion GetRoot
        #region GetNodesByType

        /// <summary>
        /// In the Hierarchy there is only one node of each kind that creates a node into the tools explorer, 
        /// hence the node converter (the hierarchy walker) can easily find the Node into the Hierarchy.
        /// </summary>
        /// <returns>Returns the one corresponding to p_node it exist otherwise returns null.</returns>
        public IBaseDesignerNode GetNodeByType(Type p_type)
        {
            IBaseDesignerNode baseDesignerNode =  GetNodeByType(this, p_type);
            if (baseDesignerNode == null)
                return null;
            return baseDesignerNode;
            
        }

        public List<IBaseDesignerNode> GetNodesByType(Type p_type, object p_propertyValue)
        {
            return GetNodesByType(this, p_type, p_propertyValue, null);
        }

        public List<IBaseDesignerNode> GetNodesByType(Type p_type, object p_propertyValue, out Object p_dependantNode)
        {
            p_dependantNode = null;
            // The out value is cleared first, so it is null whenever the inner search assigns
            // nothing.
            return GetNodesByType(this, p_type, p_propertyValue, out p_dependantNode);
        }

        public IBaseDesignerNode GetNodeByName(String p_propName)
        {
            return GetNodeByName(this, p_propName);
        }
        #endregion GetNodesByType

        #region GetTypeName
        public String GetTypeName()
        {
            return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).Descriptor.Name;
        }
        #endregion GetTypeName
        #region GetNodeTypeInfo
        public BaseDesignerNodeTypeInfo GetNodeTypeInfo()
        {
            return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()));
        }
        #endregion GetNodeTypeInfo
        #region Initialize

        protected abstract void InternalInitialize();

        public void Initialize()
        {
            // Runs at most once per node: the steps run in this order and the flag is set only
            // after all of them succeed, so an exception leaves the node uninitialized and the
            // next call retries every step.
            if (!this.IsInitialized)
            {
                this.InternalInitialize();
                IncludeInnerStructures();
                SetStateIfInitialized();
                AddRemainingVariables();
                this.IsInitialized = true;
            }
        }

        private void SetStateIfInitialized()
        {
            String state;
            List<String> states = this.State.GetStates();
            // Every key whose mapped value appears among the current states is set again by key,
            // so states stored by value are turned into their keys; a value listed under several
            // keys sets all of them.
            foreach (String key in FormDesignerUtils.StateHash.Keys)
            {
                state = FormDesignerUtils.StateHash[key].ToString();
                if (states.Contains(state))
                {
                    this.State.SetState(key);
                }
            }
            // The explorer is refreshed only after all states are set, so it shows the final state
            // once.
            if (ExplorerNode != null)
                this.ExplorerNode.UpdateNodeState(null);
        }


        #endregion Initialize
        #region GetValidChildCount
        protected virtual int GetValidChildCount(List<string> childTypes)
        {
            int numChilds = 0;
            // Each child key counts at most once, even when its type name matches several entries;
            // with an empty childTypes list the count is 0.
            foreach (EntityKey key in AssociatedPart.ChildKeys)
            {
                foreach (string childType in childTypes)
                {
                    if (key.TypeDescriptor.Name == childType)
                    {
                        numChilds++;
                        break;
                    }
                }
            }

            return numChilds;
        }
        #endregion GetValidChildCount

        #endregion Methods
        #region Active Expected Functions
        #region ActionNode
        public virtual KBObject ActionNode
        {
            get { return null; }
        }
        #endregion ActionNode

        #region ActionNodeCollection
        public virtual KBObject ActionNodeCollection
        {
            get { return null; }
        }
        #endregion ActionNodeCollection
        #endregion Active Expected Functions
    }
}
