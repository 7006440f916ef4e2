/*
 * Maps this node's child types to the child definition attributes stored in the type info of the
 * node's own runtime type, which is fetched through the designer part's generator manager. The
 * three iterators differ only in which type list they walk; the missing-required one also drops
 * optional definitions and types already present as children. All are lazy, so the lookups run
 * only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    abstract public partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {
        #region Child Definitions

        /// <summary>
        /// Returns the child definition of every child type of this node.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                // The lookup uses this.GetType(), so a subclass gets its own type info;
                // FormDesignerPart must be a FormDesignerPart, or the cast throws once enumeration
                // reaches this line.
                BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)((FormDesignerPart)FormDesignerPart).GeneratorManager.GetNodeInfo(this.GetType());
                yield return typeInfo.ChildDefinitionAttributes[childType];
            }
        }

        /// <summary>
        /// Returns the child definitions that are required and have no child node yet.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)((FormDesignerPart)FormDesignerPart).GeneratorManager.GetNodeInfo(this.GetType());
                ChildDefinitionAttribute definition = typeInfo.ChildDefinitionAttributes[childType];

                // Optional definitions are dropped first, so HasChildNodeType is only called for
                // required types.
                if (definition.Optional)
                    continue;

                if (HasChildNodeType(childType))
                    continue;

                yield return definition;
            }
        }

        /// <summary>
        /// Returns the child definition of every supported child type of this node.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinitions()
        {
            foreach (Type childType in GetSupportChildsTypes())
            {
                // This is the same lookup as in GetChildDefinitions, but it walks the supported
                // child types list.
                BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)((FormDesignerPart)FormDesignerPart).GeneratorManager.GetNodeInfo(this.GetType());
                yield return typeInfo.ChildDefinitionAttributes[childType];
            }
        }

        #endregion
    }
}
