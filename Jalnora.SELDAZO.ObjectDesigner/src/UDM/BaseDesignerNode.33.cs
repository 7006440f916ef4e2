/*
 * Lists the child-definition attributes that apply to this designer node in three lazily
 * enumerated views: required children still missing, support children, and every declared child.
 * Each view walks the types from GetChildTypes or GetSupportChildsTypes. For each type it looks up
 * the matching attribute in the node info that FormDesignerPart.GeneratorManager keeps for this
 * node's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Diagnostics;
using System.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers.XML;
using Artech.Common.Scripting;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Languages;
using Artech.Genexus.Common.Parts.Visualization;
using Artech.Genexus.Common.Parts.WorkWithEnabled;
using GarmeLin.WorkWithDevices.Core;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.XMLSource;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ViewManagement;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable
    {
        /// <summary>
        /// This is an iterator, so the optional and already-present checks run while the caller
        /// enumerates. The result reflects the node's children at that moment, not when the method
        /// was called.
        /// </summary>
        private IEnumerable<ChildDefinitionAttribute> GetDefaultChilds()
        {
            foreach (Type nodeType in GetChildTypes())
            {
                // The lookup uses the node's runtime type, so each subclass is matched against its
                // own child definitions.
                ChildDefinitionAttribute attribute = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
                if (attribute.Optional)
                    continue;
                // A required type that already has a child is skipped, so a node holding every
                // required child yields nothing.
                if (HasChildNodeType(nodeType))
                    continue;
                yield return attribute;
            }
        }
        /// <summary>
        /// Support types come from their own list and are yielded without any filtering.
        /// </summary>
        private IEnumerable<ChildDefinitionAttribute> GetSupportChilds()
        {
            foreach (Type nodeType in GetSupportChildsTypes())
            {
                ChildDefinitionAttribute attribute = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
                yield return attribute;
            }
        }

        /// <summary>
        /// Unlike GetDefaultChilds, optional types and types that already have a child are yielded
        /// as well.
        /// </summary>
        private IEnumerable<ChildDefinitionAttribute> GetAllChilds()
        {
            foreach (Type nodeType in GetChildTypes())
            {
                ChildDefinitionAttribute attribute = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[nodeType];
                yield return attribute;
            }
        }
    }
}
