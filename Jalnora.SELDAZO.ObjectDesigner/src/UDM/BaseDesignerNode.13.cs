/*
 * Lists child definition attributes for this node, each read from the generator manager's type
 * info for the node's runtime type and keyed by child type. The three properties differ only in
 * which types they walk: all child types, required types still missing, or supported child types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		public IEnumerable<ChildDefinitionAttribute> AllChildDefinitionAttributes
		{
			get
			{
				// Runs lazily as an iterator, so the lookup happens only on enumeration and is
				// repeated for each child type.
				foreach (Type nodeType in GetChildTypes())
				{
					ChildDefinitionAttribute info = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
					yield return info;
				}
			}
		}
		public IEnumerable<ChildDefinitionAttribute> ValidChildDefinitionAttributes
		{
			get
			{
				foreach (Type nodeType in GetChildTypes())
				{
					ChildDefinitionAttribute info = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
					// Optional types are skipped, and so is any required type already present.
					if (info.Optional)
					{
						continue;
					}
					if (HasChildNodeType(nodeType))
					{
						continue;
					}
					yield return info;
				}
			}
		}
		public IEnumerable<ChildDefinitionAttribute> SupportValidChildDefinitionAttributes
		{
			get
			{
				// Walks supported child types rather than the node's child types, with no
				// filtering.
				foreach (Type nodeType in GetSupportChildsTypes())
				{
					ChildDefinitionAttribute info = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
					yield return info;
				}
			}
		}
	}
}
