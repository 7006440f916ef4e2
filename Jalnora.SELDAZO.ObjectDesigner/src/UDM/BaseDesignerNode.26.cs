/*
 * Resolves the child definition attributes that a designer node declares. It looks up the node's
 * runtime type in the generator manager's type info and indexes that info's attribute table by
 * child type. All three iterators are lazy, so the lookups run only when a caller enumerates the
 * result. The explicit variant filters the full set by the children the node currently holds, and
 * the supports variant repeats the lookup over a second list of types.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Xml.Serialization;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Language.Parser;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using System.Diagnostics;
using Jalnora.Architecture.BL.Framework.Services;
using GarmeLin.WorkWithDevices.Model;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Selection;
using Jalnora.Architecture.Common.Services.SupportTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.Common.Diagnostics;
using System.Collections;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Framework.Context;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using static Jalnora.SELDAZO.ObjectDesigner.MethodProperties.MethodPropertyDescriptor;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Common.Environment;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.ApplicationEvents;
using Jalnora.SELDAZO.ObjectDesigner.MethodProperties;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    /// <summary>
    /// Clase base que todos los nodos del diseñador que quieran ser nodos de batch deben implementar.
    /// </summary>
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {
        #region Nested Types

        /// <summary>
        /// Yields one attribute per type returned by GetChildTypes, in that order, each read from
        /// the type info of this node's runtime type.
        /// </summary>
        [DebuggerStepThrough]
        private IEnumerable<ChildDefinitionAttribute> GetChildDefinitionAttributes()
        {
            Type type = this.GetType();
            // The explicit cast throws InvalidCastException if the manager returns node info of
            // another kind.
            BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(type);

            foreach (Type childType in GetChildTypes())
            {
                yield return typeInfo.ChildDefinitionAttributes[childType];
            }
        }


        /// <summary>
        /// Keeps only the child definitions that apply to this particular instance.
        /// </summary>
        private IEnumerable<ChildDefinitionAttribute> GetExplicitChildDefinitionAttributes()
        {
            foreach (ChildDefinitionAttribute childTypeAttr in this.GetChildDefinitionAttributes())
            {
                // An optional definition is dropped unless a child of its type exists, while a
                // mandatory one is kept even without such a child. For example, an optional
                // definition with no child is skipped, but a mandatory definition with no child is
                // still yielded.
                if (this.HasChildNodeType(childTypeAttr.ChildType) || !childTypeAttr.Optional)
                {
                    yield return childTypeAttr;
                }
            }
        }

        private IEnumerable<ChildDefinitionAttribute> GetSupportsDefinitionAttributes()
        {
            Type type = this.GetType();
            BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(type);

            // Reads the same attribute table as GetChildDefinitionAttributes, but keyed by the
            // types from GetSupportChildsTypes.
            foreach (Type childType in GetSupportChildsTypes())
            {
                yield return typeInfo.ChildDefinitionAttributes[childType];
            }
        }

        #endregion

    }

}
