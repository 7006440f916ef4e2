/*
 * Maps the child node types a designer node declares to the ChildDefinitionAttribute entries held
 * in the generator manager's type info for the node's runtime type. The two explicit interface
 * members expose the supported and actual child type lists in that form, and
 * GetMissingMandatoryChildTypes filters the child types down to the required ones the node lacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Diagnostics;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Services;
using Artech.Genexus.Common.Parts.SDPanels;
using Artech.Architecture.Common.Packages.Core;
using Artech.Architecture.Common.Entities;
using Artech.Packages.Patterns.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Interfaces;

using Connector;
using Jalnora.SELDAZO.ObjectDesigner.UserControls;
using Jalnora.SELDAZO.ObjectDesigner.ModelerFacade;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects.Source;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Architecture.Language.Parsing;
using LanviRa.Utils.UI;
using LanviRa.Utils;
using KB = Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI.Services;
using LanviRa.Utils.Commands.KBNavigation;

using static Jalnora.SELDAZO.ObjectDesigner.UDM.NodeAttributeFactory;
using static Jalnora.SELDAZO.ObjectDesigner.UDM.NodeAttributeTypes;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [System.Diagnostics.DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable
    {
        /// <summary>
        /// The interface view of GetSupportChildsTypes. It is an iterator, so no lookup runs until
        /// a caller enumerates it.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetSupportChildsTypes()
        {
            foreach (Type subDesignerNodeType in this.GetSupportChildsTypes())
            {
                // Node info is keyed by this.GetType(), so a subclass uses its own child
                // definitions. The info is fetched again for each child type rather than once per
                // enumeration.
                ChildDefinitionAttribute childDefAttr = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[subDesignerNodeType];

                yield return childDefAttr;
            }
        }

        /// <summary>
        /// Same mapping as above, but driven by the class's own GetChildTypes list instead of the
        /// supported types.
        /// </summary>
        IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetChildTypes()
        {
            foreach (Type subDesignerNodeType in this.GetChildTypes())
            {
                ChildDefinitionAttribute childDefAttr = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[subDesignerNodeType];

                yield return childDefAttr;
            }
        }

        /// <summary>
        /// Deferred like the others, so the result reflects the children present when enumeration
        /// happens, not when this method is called.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetMissingMandatoryChildTypes()
        {
            foreach (Type subDesignerNodeType in this.GetChildTypes())
            {
                ChildDefinitionAttribute childDefAttr = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[subDesignerNodeType];

                // Yields a definition only when it is mandatory and HasChildNodeType finds no
                // child of that type. Optional definitions are never reported, even when absent.
                if (!childDefAttr.Optional && !this.HasChildNodeType(subDesignerNodeType))
                    yield return childDefAttr;
            }
        }
    }
}
