/*
 * Maps this node's child types to their child definition attributes, which are looked up in the
 * generator manager's node info for the node's runtime type. All three methods are lazy iterators,
 * so each lookup runs only while the caller enumerates, and enumerating again repeats it against
 * the node's current children.
 */
using System;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;


using Jalnora.SELDAZO.Common;

using Jalnora.Common.Helpers.String;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Helpers.Structure;

using Jalnora.SELDAZO.Common.CodeParseHelper;





using Jalnora.SELDAZO.ObjectDesigner.Resources;


using Jalnora.Common.Framework.Services;
using Jalnora.Common.Framework.Commands;

using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;



using Jalnora.Genexus.Common.Objects;


using LanviRa.Utils.UI;


using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Schema;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    /// <summary>
    ///  Designer node abstract base class.
    /// </summary>
    /// 

    [ DebuggerDisplay( "InternalName={_Id}" ) ]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		/// <summary>
		/// Returns the definitions of the allowed child types.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
        {
            // The node info is looked up for each child type, keyed by the runtime type, so each
            // subclass gets its own definitions, and the type from GetChildTypes picks the entry.
            foreach (Type type in GetChildTypes())
                yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[type];
        }

        /// <summary>
        /// Returns the definitions of the required child types that are not present.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
        {
            foreach (Type type in GetChildTypes())
            {
                // This uses the same lookup as GetChildDefinitions, so the type filter below
                // applies to the same attribute GetChildDefinitions would yield.
                ChildDefinitionAttribute attribute = FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[type];
                // If a type is required and the node has no child of it, the attribute is yielded.
                // An optional type, or a required type already present, is skipped.
                if (!attribute.Optional && !HasChildNodeType(type))
                    yield return attribute;
            }
        }

        /// <summary>
        /// Returns the definitions of the support child types.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinitions()
        {
            // Support child types are resolved through the same ChildDefinitionAttributes map as
            // the regular child types.
            foreach (Type type in GetSupportChildsTypes())
                yield return FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType()).ChildDefinitionAttributes[type];
        }
    }
}
