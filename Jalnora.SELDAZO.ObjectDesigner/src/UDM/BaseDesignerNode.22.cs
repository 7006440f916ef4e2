/*
 * Maps this node's child and support-child types to their ChildDefinitionAttribute entries, read
 * from the generator manager's node info for the node's runtime type, and picks out required
 * children still missing.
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
            // Nothing runs until enumeration, and the node info is fetched again for each child
            // type.
            foreach (Type nodeType in GetChildTypes())
            {
                yield return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
            }
        }

        public IEnumerable<ChildDefinitionAttribute> GetNodeTypesToGenerate()
        {
            foreach (Type nodeType in GetChildTypes())
            {
                ChildDefinitionAttribute childAttr = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
                // A type is yielded only if it is required and no child of it exists yet, so
                // present types and optional absent types are both skipped.
                if (!childAttr.Optional && !HasChildNodeType(nodeType))
                {
                    yield return childAttr;
                }
            }
        }
        public IEnumerable<ChildDefinitionAttribute> GetSupportChildsNodeTypesToGenerate()
        {
            // Uses the same attribute table, keyed by the support-child types.
            foreach (Type nodeType in GetSupportChildsTypes())
            {
                yield return ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
            }
        }
    }
}



#pragma warning restore IDE1006
