/*
 * Lists, for a designer node, the child definition attributes recorded for its node type, read
 * from the node info that the form designer part's generator manager keeps. Three lazy enumerators
 * each walk a list of child types and map each type to its ChildDefinitionAttribute in that node
 * info. The third also drops definitions that are optional or already have a child of that type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.UI;
using Artech.Architecture.Language.Parser;
using Artech.Common.Framework.Help;
using Artech.Common.Framework.Reference;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Logging;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeModel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Extension;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Automation.Repository;
using LanviRa.Utils;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.UI;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Events;
using Artech.Common.Helpers.Errors;
using Artech.Architecture.Common.Enums.Languages;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.BL.Framework;
using Artech.Genexus.Common.CodeModel;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Subtypes;
using Artech.Udm.Framework.Extensions;
using Artech.Architecture.Common.Objects.Errors;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework.Relations;
using Jalnora.SELDAZO.Common.CodeParseHelper.Provider.Engine.AST;
using Jalnora.SELDAZO.Common.CodeParseHelper.Provider.Engine.AST.Node;
using Jalnora.SELDAZO.Common.CodeParseHelper.Provider.Engine.AST.Node.Invocation;
using Jalnora.SELDAZO.Common.CodeParseHelper.Provider.Engine.AST.Node.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper.Provider.Engine.AST.Node.Property;
using Jalnora.SELDAZO.Common.CodeParseHelper.Provider.Engine.AST.Node.Statement;
using Jalnora.SELDAZO.ObjectDesigner.Pm;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, Jalnora.SELDAZO.Common.CodeParseHelper.IMethodNode
    {

        #region Public Methods

        #region get childs from XML


        /// <summary>
        /// Yields one definition per type from GetChildTypes, in that order. As an iterator, it
        /// does no lookup until the caller enumerates, and every new enumeration repeats the
        /// lookups.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetChildDefinitionAttributes()
        {
            foreach (Type childType in GetChildTypes())
            {
                // GetType() is the runtime type, so a subclass gets the node info registered for
                // itself rather than for BaseDesignerNode. The node info is fetched again for
                // every child type.
                ChildDefinitionAttribute childDefinition = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ChildDefinitionAttributes[childType];
                yield return childDefinition;
            }
        }

        /// <summary>
        /// Same lookup as GetChildDefinitionAttributes, but driven by GetSupportChildsTypes instead
        /// of GetChildTypes.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetOptionalChildDefinitionAttributes()
        {
            foreach (Type childType in GetSupportChildsTypes())
            {
                ChildDefinitionAttribute childDefinition = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ChildDefinitionAttributes[childType];
                yield return childDefinition;
            }
        }
        /// <summary>
        /// Walks the same types as GetChildDefinitionAttributes, keeping only the definitions that
        /// still lack a child.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetMandatoryChildDefinitionAttributes()
        {
            foreach (Type childType in GetChildTypes())
            {
                ChildDefinitionAttribute childDefinition = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ChildDefinitionAttributes[childType];
                // A mandatory type with one child already present is skipped, while a mandatory
                // type with none is yielded; optional types are never yielded here.
                if(!childDefinition.Optional && !HasChildNodeType(childType))
                    yield return childDefinition;
            }
        }

        #endregion

        #endregion
    }
}
