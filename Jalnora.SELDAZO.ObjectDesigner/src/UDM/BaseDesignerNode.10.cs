/*
 * Maps child types of this designer node to their child-definition attributes. Each lookup goes
 * through the form designer part's generator manager, which holds type info keyed by node type.
 * All three iterators are lazy, so the casts and lookups run only as the caller enumerates.
 * Results come in the order the source type lists give them.
 */
using Jalnora.Architecture.BL.Framework.Attributes;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers.Refactor;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BoundProperty;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.Language;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Records;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using ChildDefinitionAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {
        #region Iterate Children
        /// <summary>
        /// Yields one definition per type from GetChildTypes, in that order. The casts and lookup
        /// run only during enumeration, so a failing cast surfaces there rather than at the call.
        /// </summary>
        private IEnumerable<ChildDefinitionAttribute> GetChildDefAttributes()
        {
            foreach (Type childType in GetChildTypes())
            {
                FormDesignerPart part = (FormDesignerPart)this.FormDesignerPart;
                // Keyed by the runtime type, so a derived node gets its own child definitions
                // rather than the base class's.
                BaseDesignerNodeTypeInfo nodeInfo = (BaseDesignerNodeTypeInfo)part.GeneratorManager.GetNodeInfo(this.GetType());
                yield return nodeInfo.ChildDefinitionAttributes[childType];
            }
        }

        private IEnumerable<ChildDefinitionAttribute> GetNotOptionalChildDefAttributes()
        {
            foreach (Type childType in GetChildTypes())
            {
                FormDesignerPart part = (FormDesignerPart)this.FormDesignerPart;
                BaseDesignerNodeTypeInfo nodeInfo = (BaseDesignerNodeTypeInfo)part.GeneratorManager.GetNodeInfo(this.GetType());
                ChildDefinitionAttribute ancestorDefinition = nodeInfo.ChildDefinitionAttributes[childType];

                // A definition is yielded only when it is mandatory and no child of that type
                // exists yet. For example, a required type with no child node yields its
                // definition. Once HasChildNodeType returns true for it, the type is skipped.
                if (!ancestorDefinition.Optional && !HasChildNodeType(childType))
                {
                    yield return ancestorDefinition;
                }
            }
        }

        /// <summary>
        /// Works like GetChildDefAttributes, but walks GetSupportChildsTypes instead of
        /// GetChildTypes.
        /// </summary>
        private IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinitionAttribute()
        {
            foreach (Type childType in GetSupportChildsTypes())
            {
                FormDesignerPart part = (FormDesignerPart)this.FormDesignerPart;
                BaseDesignerNodeTypeInfo nodeInfo = (BaseDesignerNodeTypeInfo)part.GeneratorManager.GetNodeInfo(this.GetType());
                yield return nodeInfo.ChildDefinitionAttributes[childType];
            }
        }
        #endregion
    }
}
