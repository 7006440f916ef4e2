/*
 * Exposes a node's child definition attributes as lazily evaluated sequences, one per child type,
 * each found in the type info that the generator manager returns for the node's runtime type. Two
 * sequences walk the declared child types, and one of them keeps only required definitions with no
 * matching child present. The third walks the supported child types instead.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[System.Diagnostics.DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode 
	{
		public IEnumerable<Interop.ChildDefinitionAttribute> ChildDefinitions
		{
			get
			{
				BaseDesignerNode node = this;

				foreach (Type childType in node.GetChildTypes())
				{
					// The type info is fetched for the node's own type, not the child's, and is
					// looked up again on every iteration.
					BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)node.FormDesignerPart.GeneratorManager.GetNodeInfo(node.GetType());
					Interop.ChildDefinitionAttribute attr = typeInfo.ChildDefinitionAttributes[childType];
					yield return attr;
				}
			}
		}

		public IEnumerable<Interop.ChildDefinitionAttribute> MissingRequiredChildren
		{
			get
			{
				BaseDesignerNode node = this;

				foreach (Type childType in node.GetChildTypes())
				{
					BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)node.FormDesignerPart.GeneratorManager.GetNodeInfo(node.GetType());
					Interop.ChildDefinitionAttribute attr = typeInfo.ChildDefinitionAttributes[childType];
					// Optional definitions and child types already present are skipped, so a
					// required child type with no child node is the only case yielded.
					if (attr.Optional || node.HasChildNodeType(childType))
						continue;

					yield return attr;
				}
			}
		}

		public IEnumerable<Interop.ChildDefinitionAttribute> SupportedChildren
		{
			get
			{
				BaseDesignerNode node = this;

				// This sequence comes from GetSupportChildsTypes rather than GetChildTypes, so it
				// can differ from ChildDefinitions.
				foreach (Type childType in node.GetSupportChildsTypes())
				{
					BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)node.FormDesignerPart.GeneratorManager.GetNodeInfo(node.GetType());
					Interop.ChildDefinitionAttribute attr = typeInfo.ChildDefinitionAttributes[childType];
					yield return attr;
				}
			}
		}
	}
}
