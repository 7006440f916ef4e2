/*
 * Lazily yields child definition attributes for this node's runtime type, looking each one up in
 * the generator manager's type info by child type. One method returns every child type's
 * definition, one keeps only required types with no child present, and one walks the supported
 * child types instead.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, CodeParseHelper.IMethodNode
    {
        public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                // The info is fetched again for each child type; if the registered info is not a
                // BaseDesignerNodeTypeInfo, the cast gives null and the indexer access throws.
                yield return (FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()) as BaseDesignerNodeTypeInfo).ChildDefinitionAttributes[childType];
            }
        }

        public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                ChildDefinitionAttribute definition = (FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()) as BaseDesignerNodeTypeInfo).ChildDefinitionAttributes[childType];
                // A required type with no matching child is yielded, while a missing optional type
                // is skipped.
                if (!definition.Optional && !HasChildNodeType(childType))
                {
                    yield return definition;
                }
            }
        }

        public IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
        {
            // Keys come from GetSupportChildsTypes, not GetChildTypes.
            foreach (Type childType in GetSupportChildsTypes())
            {
                yield return (FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()) as BaseDesignerNodeTypeInfo).ChildDefinitionAttributes[childType];
            }
        }
    }
}
