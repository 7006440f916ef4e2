/*
 * Maps this node's child types to the child definition attributes stored in the type info that
 * GeneratorManager keeps for the node's runtime type. Each method is an iterator, so lookups run
 * only as the caller enumerates and reflect the children present at that moment. The methods
 * differ in which type list they walk and whether they filter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {
        public IEnumerable<ChildDefinitionAttribute> GetChildDefinitionAttributes()
        {
            foreach (Type childType in GetChildTypes())
            {
                yield return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
            }
        }

        /// <summary>
        /// Yields only definitions that are not optional and have no child of that type yet, so a
        /// required child type that already has a child is left out.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitionAttributes()
        {
            foreach (Type childType in GetChildTypes())
            {
                ChildDefinitionAttribute childDefinition = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
                if (childDefinition.Optional)
                {
                    continue;
                }
                if (HasChildNodeType(childType))
                {
                    continue;
                }
                yield return childDefinition;
            }
        }

        /// <summary>
        /// Walks GetSupportChildsTypes rather than GetChildTypes, so its result can differ from
        /// GetChildDefinitionAttributes.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitionAttributes()
        {
            foreach (Type childType in GetSupportChildsTypes())
            {
                yield return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
            }
        }
    }
}
