/*
 * Lists child definition attributes by looking up each child type in the node information kept for
 * this node's runtime type. The three methods are lazy iterators, so the lookups run only as a
 * caller enumerates and run again on each new enumeration. The first yields an attribute for every
 * child type, the second only for required children not yet present, and the third for the support
 * child types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.UI.Framework.Packages.Modeler;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.BL.Framework.Packages.Modeler;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework.ChangeManagers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Language.Service.OutputAssembler;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Helpers;
using ArchLanguage = Artech.Architecture.Language.Service.Grammar;
using Artech.Architecture.Language.Service.Grammar.LSP;
using Artech.Architecture.Common.Definitions;
using K2BServices = Jalnora.SELDAZO.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.BL.Framework.Variables;
using LanviRa.Resources;
using K2B = Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.K2BViewModel;
using Jalnora.SELDAZO.Common.NMXDesigner;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Extensions;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {

    /// <summary>
    /// Yields one attribute for each type from GetChildTypes, in that order and without filtering,
    /// so a repeated type yields its attribute again.
    /// </summary>
    IEnumerable<ChildDefinitionAttribute> GetParentDefinition()
    {
    	foreach (Type nodeType in this.GetChildTypes())
    	{
    		yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
    	} 
    }

    IEnumerable<ChildDefinitionAttribute> GetChildDefinition()
    {
    	foreach (Type nodeType in this.GetChildTypes())
    	{
    		ChildDefinitionAttribute att = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
    		// A type is skipped if it is optional or this node already has a child of that type,
    		// so only missing required children are listed. For example, with required types A and
    		// B and an existing A child, only B's attribute is yielded.
    		if (!att.Optional && !this.HasChildNodeType(nodeType))
    			yield return att;
    	} 
    }

    /// <summary>
    /// Uses the same lookup as above, but takes its keys from GetSupportChildsTypes and applies no
    /// optional or presence check.
    /// </summary>
    IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinition()
    {
    	foreach (Type nodeType in this.GetSupportChildsTypes())
    	{
    		yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
    	} 
    }
    }
}
