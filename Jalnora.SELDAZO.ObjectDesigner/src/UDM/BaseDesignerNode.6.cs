/*
 * Maps this node's child types to their child definitions, looked up in the node info that the
 * generator manager holds for the node's runtime type. Three lazy queries share this lookup: all
 * declared children, the required children not yet present, and the children the node supports.
 * Because they are iterators, nothing runs, not even the child-type query, until the caller
 * enumerates the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Wizard;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BaseGeneration;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using GarmeLin.PropertiesGridManager.Parser;
using Attribute = System.Attribute;
using APattern = Artech.Architecture.UI.Framework.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.GXLink;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Common.Exceptions;
#pragma warning disable 1591

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, Jalnora.SELDAZO.Common.CodeParseHelper.IMethodNode
    {
        #region Public Methods
        internal IEnumerable<ChildDefinitionAttribute> GetDeclaredChilds()
        {
            IEnumerable<Type> childTypes = this.GetChildTypes();

            foreach (Type childType in childTypes)
            {
                // The lookup keys on GetType(), not on BaseDesignerNode, so each subclass gets its
                // own definitions. It is repeated for every child type.
                yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];
            }
        }

        /// <summary>
        /// Returns the definitions that must still be added before the node's set of required
        /// children is complete.
        /// </summary>
        internal IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChilds()
        {
            IEnumerable<Type> childTypes = this.GetChildTypes();

            foreach (Type childType in childTypes)
            {
                ChildDefinitionAttribute childDefinition = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];
                // A child is reported only when it is both non-optional and absent. For example, a
                // required child type the node already holds is skipped, and so is an optional one
                // that is missing.
                if (!childDefinition.Optional && !this.HasChildNodeType(childType))
                {
                    yield return childDefinition;
                }
            }
        }

        /// <summary>
        /// Same lookup as GetDeclaredChilds, but over the supported child types instead of the
        /// declared ones.
        /// </summary>
        internal IEnumerable<ChildDefinitionAttribute> GetSupportedChilds()
        {
            IEnumerable<Type> childTypes = this.GetSupportChildsTypes();

            foreach (Type childType in childTypes)
            {
                yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[childType];
            }
        }

		#endregion Public Methods
    }
}
