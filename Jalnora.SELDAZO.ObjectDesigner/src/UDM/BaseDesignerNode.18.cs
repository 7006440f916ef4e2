/*
 * Lists child-definition attributes for this node by looking each child type up in the type info
 * that the form designer part's generator manager returns for the node's runtime type. The three
 * enumerations differ only in which types they walk and filter. Each is lazy, so lookups run only
 * as the caller iterates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region BaseDesignerNode Class

	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, CodeParseHelper.IMethodNode
	{
		#region Child Definitions

		public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type ChildType in this.GetChildTypes())
			{
				// The cast requires GetNodeInfo to return a BaseDesignerNodeTypeInfo; any other
				// result throws InvalidCastException.
				ChildDefinitionAttribute ChildDefinitionAttribute = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[ChildType];
				yield return ChildDefinitionAttribute;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type ChildType in this.GetChildTypes())
			{
				ChildDefinitionAttribute ChildDefinitionAttribute = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[ChildType];
				// Optional definitions are skipped, as are required ones whose type already has a
				// child node, leaving only required definitions still absent.
				if (ChildDefinitionAttribute.Optional)
					continue;
				if (this.HasChildNodeType(ChildType))
					continue;
				yield return ChildDefinitionAttribute;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			// Walks GetSupportChildsTypes instead of GetChildTypes, so this set can differ from
			// GetChildDefinitions.
			foreach (Type ChildType in this.GetSupportChildsTypes())
			{
				ChildDefinitionAttribute ChildDefinitionAttribute = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[ChildType];
				yield return ChildDefinitionAttribute;
			}
		}

		#endregion
	}
	#endregion
}
