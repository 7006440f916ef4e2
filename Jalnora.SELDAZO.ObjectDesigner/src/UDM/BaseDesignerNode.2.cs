/*
 * Yields the child definitions declared for a designer node, looked up in the type info that the
 * form designer part's generator manager holds for the node's runtime type, keyed by child type.
 * The three methods share that lookup and differ only in which child types they walk and whether
 * they filter. Results are produced lazily, so each lookup happens only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostic;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Parsing;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Packages.Patterns.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, System.Xml.XPath.IXPathNavigable, IMethodNode
    {
        #region IBaseDesignerNode Members

        #region Methods

        /// <summary>
        /// Gets the definitions of the child types of this node.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
        {
            // The definitions come out in the same order as GetChildTypes returns the types.
            foreach (Type childType in GetChildTypes())
            {
                // GetType() gives the concrete subclass, so each node gets the definitions
                // registered for its own type rather than for the base class.
                yield return ((BaseDesignerNodeTypeInfo)((IGeneratorManager)((FormDesignerPart)FormDesignerPart).GeneratorManager).GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
            }
        }

        /// <summary>
        /// Gets the definitions of the required child types that this node does not have yet.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetMissingChildDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                ChildDefinitionAttribute child = ((BaseDesignerNodeTypeInfo)((IGeneratorManager)((FormDesignerPart)FormDesignerPart).GeneratorManager).GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
                // A type is reported only when it is both required and absent, so an optional type
                // or a type that already has a child node is skipped.
                if (!child.Optional && !HasChildNodeType(childType))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Gets the definitions of the child types supported by this node.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
        {
            // This walks GetSupportChildsTypes instead of GetChildTypes, with no filter on
            // Optional or on existing children.
            foreach (Type childType in GetSupportChildsTypes())
            {
                yield return ((BaseDesignerNodeTypeInfo)((IGeneratorManager)((FormDesignerPart)FormDesignerPart).GeneratorManager).GetNodeInfo(GetType())).ChildDefinitionAttributes[childType];
            }
        }
        #endregion

        #endregion
    }

}
