/*
 * Maps this node's child types to the ChildDefinitionAttribute entries registered for its runtime
 * type, through the generator manager's node info. Three lazy iterators share that lookup: one
 * covers the child types, one covers the support child types, and one keeps only required
 * definitions whose type has no child node yet.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using Jalnora.Architecture.UI.Framework.Structure.XmlPersistanceManagement;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Classes.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Microsoft.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.Architecture.Common.Objects.InstanceDescriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Validation;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.UI.Framework.ObjectDocumenter;
using Jalnora.Architecture.UI.Framework.ObjectDocumenter.Section;
using Jalnora.Architecture.Common.Properties;

// ReSharper disable once CheckNamespace
namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, Jalnora.SELDAZO.Common.CodeParseHelper.IMethodNode
    {
        /// <summary>
        /// Deferred iterator, so GetChildTypes and the node-info lookup run only when the caller
        /// enumerates, and run again on each enumeration.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> GetChildTypeDefinitions()
        {
            foreach (Type type in GetChildTypes())
            {
                // The node info is looked up by GetType(), the concrete subclass, so each subclass
                // gets the definitions registered for its own type rather than for
                // BaseDesignerNode.
                BaseDesignerNodeTypeInfo nodeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
                yield return nodeInfo.ChildDefinitionAttributes[type];
            }
        }

        /// <summary>
        /// Works like GetChildTypeDefinitions but walks GetSupportChildsTypes, looking each type up
        /// in the same ChildDefinitionAttributes table.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> GetSupportChildTypeDefinitions()
        {
            foreach (Type type in GetSupportChildsTypes())
            {
                BaseDesignerNodeTypeInfo nodeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
                yield return nodeInfo.ChildDefinitionAttributes[type];
            }
        }

        /// <summary>
        /// Despite the name, this yields only required child definitions still missing from this
        /// node, e.g. a non-optional type with no child present.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> GetDefinedChildTypes()
        {
            foreach (Type type in GetChildTypes())
            {
                BaseDesignerNodeTypeInfo nodeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
                ChildDefinitionAttribute childDefinition = nodeInfo.ChildDefinitionAttributes[type];
                // Optional types are skipped, and so are required types that HasChildNodeType
                // already finds among this node's children.
                if (!childDefinition.Optional && !HasChildNodeType(type))
                {
                    yield return childDefinition;
                }
            }
        }
    }
}
