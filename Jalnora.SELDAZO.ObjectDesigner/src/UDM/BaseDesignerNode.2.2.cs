/*
 * Lists the child-node descriptors that apply to a designer node, looking each one up in the type
 * info the generator manager keeps for the node's runtime type. Each child Type produced by
 * GetChildTypes or GetSupportChildsTypes is mapped to its ChildDefinitionAttribute. All three
 * enumerations are lazy iterators, so the lookups run only as the caller iterates.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.XPath;

using System.Collections.Generic;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {
        #region IMethodNode interface
        /// <summary>
        /// Let us know if this node is added by support  
        /// </summary>
        [XmlIgnore]
        public virtual Boolean IsSupportChild { get; set; }

        IEnumerable<MethodNodeNameAttribute> IMethodNodeChild.MethodNodeName
        {
            get
            {
                // Passing false reads only attributes placed on the runtime type itself, not those
                // inherited from base classes.
                return this.GetType().GetCustomAttributes<MethodNodeNameAttribute>(false);
            }
        }
        #endregion IMethodNode interface

        #region Expected methods

        /// <summary>
        /// Explicit interface version: yields the descriptor for every declared child type, whether
        /// required or optional.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> IMethodNodeChild.GetChildTypes()
        {
            foreach (Type nodeType in GetChildTypes())
            {
                ChildDefinitionAttribute attribute =
                    ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
                yield return attribute;
            }
        }

        public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildTypes()
        {
            foreach (Type nodeType in GetChildTypes())
            {
                ChildDefinitionAttribute attribute =
                    ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
                // A type is yielded only if it is required and no child of that type exists yet.
                // For example, with two required types and one already present, one descriptor is
                // returned.
                if (attribute.Optional)
                    continue;
                if (HasChildNodeType(nodeType))
                    continue;
                yield return attribute;
            }
        }

        /// <summary>
        /// Same mapping as the child-type enumeration, but over the support child types.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> IMethodNodeChild.GetSupportChildsTypes()
        {
            foreach (Type nodeType in GetSupportChildsTypes())
            {
                ChildDefinitionAttribute attribute =
                   ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
                yield return attribute;
            }
        }

        #endregion Expected methods
    }
}
